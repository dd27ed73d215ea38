/*
 * Serializable reward record: a reward id, an iteration count and a long date value.
 */
using System;

namespace telvivik.fluffyfall.data
{
	[Serializable]
	public struct RewardSave
	{
		public string rewardId;

		public int iteration;

		public long lastDateBinary;
	}
}
