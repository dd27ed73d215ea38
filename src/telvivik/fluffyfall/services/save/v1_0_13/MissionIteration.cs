/*
 * Same fields as data.MissionIteration, but declared as a distinct serializable type.
 */
using System;

namespace telvivik.fluffyfall.services.save.v1_0_13
{
	[Serializable]
	public struct MissionIteration
	{
		public string id;

		public int iteration;
	}
}
