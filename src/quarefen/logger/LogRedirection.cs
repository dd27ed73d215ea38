/*
 * Selects the forwarding direction between the Unity log and Kilogger, or no forwarding.
 */
namespace quarefen.logger
{
	public enum LogRedirection
	{
		SendUnityLogsToKilogger,
		SendKiloggerToUnityLog,
		NoRedirections
	}
}
