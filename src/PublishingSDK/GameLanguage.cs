/*
 * Fifteen language values, with Chinese split into traditional and simplified entries.
 */
namespace PublishingSDK
{
	public enum GameLanguage
	{
		ENGLISH,
		FRENCH,
		GERMAN,
		ITALIAN,
		SPANISH,
		PORTUGUESE,
		JAPANESE,
		KOREAN,
		RUSSIAN,
		TURKISH,
		ARABIC,
		CHINESE_TRADITIONAL,
		CHINESE_SIMPLIFIED,
		THAI,
		INDONESIAN
	}
}
