/*
 * Menu path strings; the service and Localization asset roots nest under the lowercase "quarefen"
 * root.
 */
namespace quarefen
{
	public static class KiloConstants
	{
		public const string MENU_ITEM_ROOT = "Quarefen";

		public const string CREATE_ASSET_MENU_ROOT = "quarefen";

		public const string CREATE_SERVICE_ASSET_MENU_ROOT = "quarefen/services";

		public const string CREATE_LOCA_ASSET_MENU_ROOT = "quarefen/Localization";
	}
}
