using System;

namespace telvivik.fluffyfall.data
{
	/// <summary>
	/// Player settings, kept in the global data. The buttons use each enum value as an index, so
	/// the values run from 0 without gaps.
	/// </summary>
	[Serializable]
	public class Settings
	{
		public enum Language
		{
			eng,
			fre,
			ger,
			ind,
			ita,
			jpn,
			kor,
			por_BR,
			rus,
			spa,
			tha,
			tur,
			zho_CN,
			zho_TW
		}

		public enum SoundLevel
		{
			off,
			low,
			medium,
			high
		}

		public enum Control
		{
			touch,
			joystick
		}

		public enum Notifications
		{
			Off,
			On
		}

		public Language language = Language.eng;
		public SoundLevel FxLevel = SoundLevel.high;
		public SoundLevel MusicLevel = SoundLevel.high;
		public Control ControlType = Control.touch;
		public Notifications NotificationActivated = Notifications.On;
	}
}
