/*
 * Serializable pairing of a mission id with an int iteration counter.
 */
using System;

namespace telvivik.fluffyfall.data
{
	[Serializable]
	public struct MissionIteration
	{
		public string id;

		public int iteration;
	}
}
