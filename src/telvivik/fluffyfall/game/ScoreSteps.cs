using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
	/// <summary>
	/// The fire levels of a run, in order; step 0 is the no-fire baseline, and "Purple" is the
	/// challenge's.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Score Steps")]
	public class ScoreSteps : ScriptableObject
	{
		public List<ScoreStep> steps;

		[System.Serializable]
		public class ScoreStep
		{
			public string name;
			/// <summary>
			/// Score that leaves this step for the next.
			/// </summary>
			public int step;
			public Color ps1colorMin;
			public Color ps1colorMax;
			public Color ps2Color;
		}
	}
}
