/*
 * Declares a log4net appender in the console logging namespace, built on AppenderSkeleton like the
 * other appenders.
 */
using log4net.Appender;
using log4net.Core;
using UnityEngine;
using UnityEngine.Networking;

namespace quarefen.logger.console
{
    public class UnityNetworkAppender : AppenderSkeleton
    {
        public UnityNetworkAppender() { }

        protected override void Append(LoggingEvent loggingEvent)
        {
           
        }
    }
}
