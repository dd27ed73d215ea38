/*
 * Localization keys held as compile-time string constants. Almost every value is the constant's
 * name with underscores replaced by spaces, so GOT_IT maps to "GOT IT". The exceptions are
 * BUY_SPECIAL_GOLD_OR_IAP and IAP_CANCELLED, noted below. Every value is uppercase. The string
 * value, not the constant name, is the key, so any data read with these keys must carry exactly
 * the same text, including spaces and case.
 */
namespace telvivik.fluffyfall.loca
{
	/// <summary>
	/// Const values are inlined into calling code at compile time, so changing a value means
	/// recompiling every assembly that reads it.
	/// </summary>
	public static class I18nKeys
	{
		public const string OK = "OK";

		public const string CANCEL = "CANCEL";

		public const string YES = "YES";

		public const string NO = "NO";

		public const string TRY_AGAIN = "TRY AGAIN";

		public const string CONTINUE = "CONTINUE";

		public const string GOT_IT = "GOT IT";

		public const string AUTHENTICATE = "AUTHENTICATE";

		public const string AUTHENTICATING = "AUTHENTICATING";

		public const string GC_DUPLICATED_PROMPT = "GC DUPLICATED PROMPT";

		public const string USER_AUTH_FIRST_TIME_FAILED = "USER AUTH FIRST TIME FAILED";

		public const string USER_AUTH_FAILED = "USER AUTH FAILED";

		public const string AUTHENTICATION_REFUSED_MESSAGE = "AUTHENTICATION REFUSED MESSAGE";

		/// <summary>
		/// The IOS and ANDROID variants are distinct keys; picking between them happens outside
		/// this class.
		/// </summary>
		public const string AUTHENTICATION_ALREADY_TRIED_IOS = "AUTHENTICATION ALREADY TRIED IOS";

		public const string AUTHENTICATION_ALREADY_TRIED_ANDROID = "AUTHENTICATION ALREADY TRIED ANDROID";

		public const string LOADING_CLOUD_FAILED = "LOADING CLOUD FAILED";

		public const string LOADING_FAILED = "LOADING FAILED";

		public const string QUIT_GAME = "QUIT GAME";

		public const string BUY = "BUY";

		public const string FOR_POWER = "FOR POWER";

		public const string SELECT = "SELECT";

		public const string AVAILABLE_SOON = "AVAILABLE SOON";

		/// <summary>
		/// The value does not follow the name. It drops SPECIAL and adds a trailing MESSAGE, so
		/// searching the key text for the constant name will not find it.
		/// </summary>
		public const string BUY_SPECIAL_GOLD_OR_IAP = "BUY GOLD OR IAP MESSAGE";

		public const string NO_INTERNET = "NO INTERNET";

		public const string SHOP_ERROR = "SHOP ERROR";

		/// <summary>
		/// The value spells CANCELED with one L while the name uses two; the string with one L is
		/// the key.
		/// </summary>
		public const string IAP_CANCELLED = "IAP CANCELED";

		public const string IAP_PROCESSING = "IAP PROCESSING";

		public const string GATCHA = "GATCHA";

		public const string DRINK = "DRINK";

		public const string LONG_PRESS = "LONG PRESS";

		public const string X_GOLD_REMAINING = "X GOLD REMAINING";

		public const string TIME_TO_RAINBOW_END = "TIME TO RAINBOW END";

		public const string TIME_TO_NEXT_RAINBOW = "TIME TO NEXT RAINBOW";

		public const string DAYS_TO_NEXT_RAINBOW = "DAYS TO NEXT RAINBOW";

		public const string RAINBOW_POPUP_SOON_CONFIRM = "RAINBOW POPUP SOON CONFIRM";

		public const string RAINBOW_POPUP_SOON_MESSAGE = "RAINBOW POPUP SOON MESSAGE";

		public const string RAINBOW_POPUP_CONFIRM = "RAINBOW POPUP CONFIRM";

		public const string RAINBOW_POPUP_MESSAGE = "RAINBOW POPUP MESSAGE";

		public const string GET_A_NEW_FLUFFY = "GET A NEW FLUFFY";

		public const string EVERY_DAY = "EVERY DAY";

		public const string WIN_GOLD = "WIN GOLD";

		public const string WATCH_AN_AD = "WATCH AN AD";

		public const string EARN_A_PRIZE = "EARN A PRIZE";

		public const string PLAY_AGAIN = "PLAY AGAIN";

		/// <summary>
		/// This key and X_GOLD_REMAINING differ in the plural GOLDS, so the two are not
		/// interchangeable.
		/// </summary>
		public const string X_GOLDS_TO_GO = "X GOLDS TO GO";

		public const string X_GOLDS_TO_GATCHA = "X GOLDS TO GATCHA";

		public const string AVAILABLE_IN_X = "AVAILABLE IN X";

		public const string DAILY_REWARD = "DAILY REWARD";

		public const string SOUND_FX = "SOUND FX";

		public const string MUSIC = "MUSIC";

		public const string LANGUAGE = "LANGUAGE";

		public const string NOTIFICATIONS = "NOTIFICATIONS";

		public const string RESTORE_PURCHASES = "RESTORE PURCHASES";

		public const string RESTORING = "RESTORING";

		public const string LEADERBOARDS = "LEADERBOARDS";

		public const string CONTROLS = "CONTROLS";

		public const string GAME_CENTER = "GAME CENTER";

		public const string GOOGLE_PLAY = "GOOGLE PLAY";

		public const string ACHIEVEMENTS = "ACHIEVEMENTS";

		public const string RESET_GAME = "RESET GAME";

		public const string DISCLAIMER = "DISCLAIMER";

		public const string NOTIFICATION_HEADER = "NOTIFICATION HEADER";

		public const string NOTIFICATION_BODY = "NOTIFICATION BODY";

		public const string CLAIM = "CLAIM";

		public const string AD_DISPLAY_SOON = "AD DISPLAY SOON";

		public const string CHALLENGE_WIN_FLUFFY = "CHALLENGE WIN FLUFFY";

		public const string CHALLENGE_WIN_GOLD = "CHALLENGE WIN GOLD";

		public const string DAILY_CHALLENGE = "DAILY CHALLENGE";

		public const string CHALLENGE_NEXT_TRY = "CHALLENGE NEXT TRY";
	}
}
