using System;
using UnityEngine;

namespace telvivik.fluffyfall.game
{
	/// <summary>
	/// A pooled coin: Pop shows it in a tube, and the fluffy passing through it collects it.
	/// </summary>
	public class GoldCollider : MonoBehaviour
	{
		public event Action OnGoldCollected;

		public void Pop()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Hidden once collected, so the fluffy's other colliders cannot collect it again.
		/// </summary>
		private void OnTriggerEnter(Collider other)
		{
			FluffyGameController fluffy = other.GetComponentInParent<FluffyGameController>();
			if (fluffy)
			{
				gameObject.SetActive(false);
				fluffy.CollectGold();
				if (OnGoldCollected != null)
				{
					OnGoldCollected();
				}
			}
		}
	}
}
