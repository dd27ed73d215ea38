/*
 * Skin attributes with fixed values 0 to 15. Reward checks timeBetweenDailyRewardDown to cap its
 * delays. Because the values are explicit, reordering keeps each number.
 */
namespace telvivik.fluffyfall.data
{
    public enum Attribute
    {
        drunk = 0,
        fragile = 1,
        bouncing = 2,
        iceResistant = 3,
        lavaResistant = 4,
        goldProbaUp = 5,
        goldProbaDown = 6,
        goldValueUp = 7,
        earlySpeedUp = 8,
        earlySpeedDown = 9,
        freeRetryGatcha = 10,
        timeBetweenMissionsDown = 11,
        timeBetweenDailyRewardDown = 12,
        ShinyLootProbaUp = 13,
        pixelated = 14,
        random = 15,
    }
}
