/*
 * Field for field the same as data.MissionSave, yet a separate type, so the two do not convert
 * implicitly.
 */
using System;

namespace telvivik.fluffyfall.services.save.v1_0_13
{
	[Serializable]
	public struct MissionSave
	{
		public bool active;

		public bool complete;

		public string id;

		public float progress;

		public long lastRewardTime;

		public bool rewarded;
	}
}
