using System;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.data
{
	/// <summary>
	/// Timed rewards, found by name (e.g. "DAILY"); each use waits for the next delay of the list,
	/// and the last delay repeats.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Rewards")]
	public class Rewards : ScriptableObject
	{
		public List<RewardData> rewards = new List<RewardData>();

		[Serializable]
		public class RewardData
		{
			public string name;
			public string guid;
			/// <summary>
			/// Minutes.
			/// </summary>
			public List<int> delays = new List<int>();
		}
	}
}
