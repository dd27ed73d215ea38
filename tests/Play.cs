using System;
using System.IO;
using System.Linq;
using host;
using quarefen.core;
using telvivik.fluffyfall.services.save;
using UnityEngine;

namespace tests {
	/// <summary>A game started by the start program on an empty data folder of its own, driven by its commands.</summary>
	public class Play {
		public readonly string DataDir;
		public readonly Runner Runner;
		readonly StringWriter log = new StringWriter();

		public Play(params string[] args) : this(null, args) { }

		/// <summary>Starts on the given data folder (a new one when null).</summary>
		public Play(string dataDir, params string[] args) {
			DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Runner = new Runner(Options.Parse(args.Concat(new[] { "--data", DataDir }).ToArray()));
			Engine.Output = log;
			Runner.Boot();
		}

		/// <summary>A first start on a new data folder, the consent given: the first run follows.</summary>
		public static Play Consented(params string[] args) {
			Play play = new Play(null, args);
			play.Do("wait 3", "click acceptButton", "wait 3");
			return play;
		}

		/// <summary>Marks, through the game's own save, the first run over and today's calendar reward claimed; the caller writes the save.</summary>
		public static SaveService FirstRunOver() {
			SaveService saves = Services.GetService<SaveService>();
			saves.Global.content.FTUE = false;
			saves.SaveGlobal(() => { });
			saves.Save.UpdateLastClaimDate(DateTime.Now);
			return saves;
		}

		/// <summary>Runs the commands and returns what they printed.</summary>
		public string Do(params string[] commands) {
			return string.Concat(commands.Select(c => Runner.Execute(c)));
		}

		/// <summary>Everything printed since the start.</summary>
		public string Log => log.ToString();
	}
}
