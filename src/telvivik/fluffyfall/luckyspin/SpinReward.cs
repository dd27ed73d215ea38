/*
 * Spin outcomes: each gN value equals N, gatcha is 0 and error is -1.
 */
namespace telvivik.fluffyfall.luckyspin
{
	public enum SpinReward
	{
		error = -1,
		gatcha = 0,
		g10 = 10,
		g20 = 20,
		g30 = 30,
		g40 = 40,
		g50 = 50,
		g60 = 60,
		g70 = 70,
		g80 = 80,
		g90 = 90,
		g100 = 100,
		g110 = 110,
		g120 = 120
	}
}
