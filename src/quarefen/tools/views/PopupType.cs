/*
 * Popup kinds: dialog, alert and loading, each with a cancelable variant.
 */
namespace quarefen.tools.views
{
	public enum PopupType
	{
		dialog,
		alert,
		loading,
		cancelableDialog,
		cancelableAlert,
		cancelableLoading
	}
}
