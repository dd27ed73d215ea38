/*
 * An asset listing tube templates. Each tube has categories, names of incompatible categories, and
 * point brackets that turn a point total into a probability.
 */
using quarefen.tools.editortools;
using System.Collections.Generic;
using UnityEngine;

namespace telvivik.fluffyfall.game {
	[CreateAssetMenu(menuName = "Data/TubesList")]
	public class TubesList : ScriptableObject {

		public List<TubeItem> tubes;

		[System.Serializable]
        public class TubeItem {

			[HideInInspector]
			public string name;

			[Space, Header("Tube")]
			[SetNameTo("name")]
			public Tube tubeTemplate;

			[Header("Probability"), Space]
			public List<ProbabilityBrigde> probabilities;

			[Header("Categories"), Space]
			public string category;
			public List<string> categoryIncompatibility;

			[Range(0,1)]
            public float probabilityMultiplier = 1;

			/// <summary>
			/// Takes the highest value across all brackets, so overlapping brackets do not add up,
			/// then scales it by probabilityMultiplier. With no brackets the result is 0.
			/// </summary>
			public float GetProbability(float points) {
				float probability = 0;
				foreach(ProbabilityBrigde pb in probabilities) {
					probability = Mathf.Max(probability, pb.GetProbability(points));
                }
				return probability * probabilityMultiplier;
            }

			[System.Serializable]
			public class ProbabilityBrigde {
				public float startIncreasePoints;
				public float endIncreasePoints = 50;
				public float startDecreasePoints = 100;
				public float endDecreasePoints = 150;

				/// <summary>
				/// A trapezoid over points: 0 outside the outer bounds, rising linearly to 1,
				/// holding at 1, then falling back to 0. With the defaults 0, 50, 100 and 150: 25
				/// points gives 25/50 = 0.5, 75 gives 1, and 125 gives 1 - 25/50 = 0.5.
				/// </summary>
				public float GetProbability(float points) {
                    if(points < startIncreasePoints || points > endDecreasePoints) {
						return 0;
                    }
                    if (points < endIncreasePoints) {
						return (points - startIncreasePoints) / (endIncreasePoints - startIncreasePoints);
                    }

                    if (points > startDecreasePoints) {
						return 1 - (points - startDecreasePoints) / (endDecreasePoints - startDecreasePoints);
                    }

					return 1;
                }
			}
		}
	}
}
