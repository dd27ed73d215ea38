/*
 * Exposes an inspector-set obstacle type for other code to read.
 */
using UnityEngine;

namespace telvivik.fluffyfall.game
{
	public class ObstacleAvoidedTrigger : MonoBehaviour
	{
		[SerializeField] private ObstacleType obstacleType;

		public ObstacleType ObstacleType => obstacleType;
	}
}
