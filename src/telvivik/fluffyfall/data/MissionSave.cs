/*
 * Serializable mission record: active and complete flags, id, progress, last reward time and
 * rewarded.
 */
using System;

namespace telvivik.fluffyfall.data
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
