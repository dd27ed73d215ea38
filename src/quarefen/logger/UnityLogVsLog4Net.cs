/*
 * Lists three choices for how Unity log output and the Kilogger logger are routed.
 */
namespace quarefen.logger
{
    public enum UnityLogVsLog4Net
    {
        SendUnityLogsToLog4Net = 0,
        SendKiloggerToUnityLog = 1,
        IgnoreUnityLog = 2,
    }
}
