/*
 * Value types a remote setting can hold: bool, int, float or string.
 */
namespace quarefen.services.remote
{
	public enum RemoteSettingsType
	{
		BOOL,
		INT,
		FLOAT,
		STRING
	}
}
