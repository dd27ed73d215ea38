/*
 * Serializable pair of float bounds, min and max, stored as public fields.
 */
using System;

namespace quarefen.tools
{
	[Serializable]
	public struct RangeFloat
	{
		public float min;

		public float max;
	}
}
