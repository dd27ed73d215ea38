using System;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
	/// <summary>
	/// Sits on each bone's rigidbody and passes its collisions to the fluffy.
	/// </summary>
	public class BoneColliderHandler : MonoBehaviour
	{
		public event Action<Collision> OnBoneCollided;

		private void OnCollisionEnter(Collision collision)
		{
			if (OnBoneCollided != null)
			{
				OnBoneCollided(collision);
			}
		}
	}
}
