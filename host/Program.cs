using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace host {
	/// <summary>
	/// The start's options: --data DIR (default ./data), --offline, --no-ads, --remote FILE, --debug-build, --language CODE
	/// (the game's codes: eng, fre, ger, ind, ita, jpn, kor, por_BR, rus, spa, tha, tur, zho_CN, zho_TW; or a SystemLanguage name),
	/// --notification TARGET (launched by tapping a notification of the game with that target).
	/// </summary>
	public class Options {
		public string DataDir = "data";
		public bool Offline;
		public bool NoAds;
		public string RemoteFile;
		public bool DebugBuild;
		public string Language;
		public string Notification;

		public static Options Parse(string[] args) {
			Options o = new Options();
			for (int i = 0; i < args.Length; i++) {
				switch (args[i]) {
					case "--data": o.DataDir = Value(args, ref i); break;
					case "--offline": o.Offline = true; break;
					case "--no-ads": o.NoAds = true; break;
					case "--remote": o.RemoteFile = Value(args, ref i); break;
					case "--debug-build": o.DebugBuild = true; break;
					case "--language": o.Language = Value(args, ref i); LanguageOf(o.Language); break;
					case "--notification": o.Notification = Value(args, ref i); break;
					default: throw new ArgumentException("unknown option: " + args[i]);
				}
			}
			return o;
		}

		static string Value(string[] args, ref int i) {
			if (i + 1 >= args.Length) throw new ArgumentException(args[i] + " needs a value");
			return args[++i];
		}

		public static SystemLanguage LanguageOf(string code) {
			switch (code) {
				case "eng": return SystemLanguage.English;
				case "fre": return SystemLanguage.French;
				case "ger": return SystemLanguage.German;
				case "ind": return SystemLanguage.Indonesian;
				case "ita": return SystemLanguage.Italian;
				case "jpn": return SystemLanguage.Japanese;
				case "kor": return SystemLanguage.Korean;
				case "por": case "por_BR": return SystemLanguage.Portuguese;
				case "rus": return SystemLanguage.Russian;
				case "spa": return SystemLanguage.Spanish;
				case "tha": return SystemLanguage.Thai;
				case "tur": return SystemLanguage.Turkish;
				case "zho_CN": return SystemLanguage.ChineseSimplified;
				case "zho_TW": return SystemLanguage.ChineseTraditional;
			}
			if (Enum.TryParse(code, true, out SystemLanguage language)) return language;
			throw new ArgumentException("unknown language: " + code);
		}

		/// <summary>Sets the stand-ins' static settings: data folder (created), debug build, device language, offline, no ads, remote file,
		/// launching notification.</summary>
		public void Apply() {
			Application.persistentDataPath = Path.GetFullPath(DataDir);
			Directory.CreateDirectory(Application.persistentDataPath);
			Debug.isDebugBuild = DebugBuild;
			Application.systemLanguage = Language != null ? LanguageOf(Language) : SystemLanguage.English;
			VoxelBusters.NativePlugins.NetworkConnectivity.Offline = Offline;
			PublishingSDK.PublishingSDK.NoAds = NoAds;
			RemoteSettings.FilePath = RemoteFile != null ? Path.GetFullPath(RemoteFile) : null;
			VoxelBusters.NativePlugins.NotificationService.LaunchTarget = Notification;
		}
	}

	public static class Program {
		public static int Main(string[] args) {
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Options options;
			try {
				options = Options.Parse(args);
			} catch (ArgumentException e) {
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("usage: host [--data DIR] [--offline] [--no-ads] [--remote FILE] [--debug-build] [--language eng|fre|...] [--notification TARGET]");
				return 2;
			}
			Runner runner = new Runner(options);
			runner.Boot();
			return runner.Run(Console.In);
		}
	}
}
