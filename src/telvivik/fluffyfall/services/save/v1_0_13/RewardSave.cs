/*
 * Matches data.RewardSave field for field, yet is a distinct type.
 */
using System;

namespace telvivik.fluffyfall.services.save.v1_0_13
{
	[Serializable]
	public struct RewardSave
	{
		public string rewardId;

		public int iteration;

		public long lastDateBinary;
	}
}
