/*
 * Levels run from ALL to OFF, so their underlying values rise from 0 through 6.
 */
namespace quarefen.logger
{
	public enum LogLevel
	{
		ALL,
		DEBUG,
		INFO,
		WARNING,
		ERROR,
		FATAL,
		OFF
	}
}
