/*
 * Two file extension strings, SAVE_EXT and OLD_EXT, which differ only by a trailing "o".
 */
namespace quarefen.saver
{
	public static class SaveExtensions
	{
		public const string SAVE_EXT = ".ff";

		public const string OLD_EXT = ".ffo";
	}
}
