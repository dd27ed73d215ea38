using System.Collections.Generic;
using telvivik.fluffyfall.game;
using UnityEngine;

namespace telvivik.fluffyfall.data
{
	/// <summary>
	/// How a run plays: the tubes drawn, the score and fall speed, the gold, and what a challenge
	/// changes. GameManager holds the pregame and classic ones, each challenge its own.
	/// </summary>
	[CreateAssetMenu(menuName = "Data/Gameplay Setup")]
	public class GameplaySetup : ScriptableObject
	{
		[Header("Tubes")]
		public List<TubeSetup> tubes;
		public bool rotateTubes;
		/// <summary>
		/// Degrees per second, varied by ±20% per tube.
		/// </summary>
		public float tubesRotationSpeed;

		[Header("Score and speed")]
		public float pointsPerMeter = 1;
		/// <summary>
		/// Fall speed by score.
		/// </summary>
		public AnimationCurve acceleration;

		[Header("Gold")]
		[Range(0, 1)]
		public float goldPopProbability;

		[Header("Fluffy")]
		public bool changeFluffySize;
		public float fluffyScale = 1;

		/// <summary>
		/// An iris is open at the start distance and closed at the end one; they must differ.
		/// </summary>
		[Header("Tube elements")]
		public float irisStartClosureDistance = 50;
		public float irisEndClosureDistance = 10;
		public float fireOnDistance = 30;

		/// <summary>
		/// A tube placed at a given point of the run instead of a drawn one.
		/// </summary>
		[System.Serializable]
		public class SpecialSection
		{
			public Tube tube;
		}
	}
}
