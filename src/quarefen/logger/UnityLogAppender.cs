/*
 * Sends log4net events to the Unity console and prints only each event's rendered message, using
 * the Unity log call that matches the event's level.
 */
using log4net.Appender;
using log4net.Core;
using UnityEngine;
using quarefen.logger.console;

namespace quarefen.logger{
	public class UnityLogAppender : AppenderSkeleton{

		public UnityLogAppender (){
		}
			
		protected override void Append(LoggingEvent loggingEvent){
			// Alert, Critical, Emergency, Fatal, Severe and Error go to LogError and Warn goes to
			// LogWarning. Every other level, such as Info or Debug, falls through to a plain Log,
			// so only these listed levels raise the console severity.
			if (
				loggingEvent.Level == Level.Alert ||
				loggingEvent.Level == Level.Critical ||
				loggingEvent.Level == Level.Emergency ||
				loggingEvent.Level == Level.Fatal ||
				loggingEvent.Level == Level.Severe ||
				loggingEvent.Level == Level.Error
			) {
				Debug.LogError(loggingEvent.RenderedMessage);

			} else if (
				loggingEvent.Level == Level.Warn
			) {
				Debug.LogWarning(loggingEvent.RenderedMessage);

			} else {
				Debug.Log(loggingEvent.RenderedMessage);
			}
		}
	}
}
