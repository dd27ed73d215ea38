/*
 * Hands each log4net event this appender receives to the subscribers of logEventHandler, as an
 * object, not as text; with no subscribers the event goes nowhere.
 */
using quarefen.logger.console;
using log4net.Appender;
using log4net.Core;
using System;
using UnityEngine;

namespace quarefen.logger
{
    public class AdvancedConsoleAppender : AppenderSkeleton
    {
        public event Action<LoggingEvent> logEventHandler;

        public AdvancedConsoleAppender() { }

        protected override void Append(LoggingEvent loggingEvent)
        {
            logEventHandler?.Invoke(loggingEvent);
        }
    }
}
