/*
 * Skin trait values covering movement, resistances, gold odds, timers, visuals and challenges.
 * Case-sensitive Enum.Parse needs the capital S in ShinyLootProbaUp.
 */
namespace telvivik.fluffyfall.skins
{
	public enum Attribute
	{
		drunk,
		fragile,
		bouncing,
		iceResistant,
		lavaResistant,
		goldProbaUp,
		goldProbaDown,
		goldValueUp,
		earlySpeedUp,
		earlySpeedDown,
		freeRetryGatcha,
		timeBetweenMissionsDown,
		timeBetweenDailyRewardDown,
		ShinyLootProbaUp,
		pixelated,
		random,
		transparent,
		moreChallenges,
		retryChallengeForFree,
		big
	}
}
