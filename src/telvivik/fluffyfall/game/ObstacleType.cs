/*
 * Obstacle kinds; the generic Obstacle is zero and so is the default value.
 */
namespace telvivik.fluffyfall.game
{
	public enum ObstacleType
	{
		Obstacle,
		Laser,
		Fire,
		Ice,
		Saw,
		Lava,
		Resistance
	}
}
