using System;
using quarefen.core;
using telvivik.fluffyfall.services.save;
using Xunit;

namespace tests {
	/// <summary>The developers' tools: the cheat of a debug build.</summary>
	public class ToolsTests {
		static int Gold => Services.GetService<SaveService>().Save.Gold;

		/// <summary>Space in a debug build adds 100 gold and saves it; after a plain start on that save, Space does nothing.</summary>
		[Fact]
		public void SpaceAddsHundredGoldOnlyInADebugBuild() {
			Isolated.Run(() => {
				Play play = Play.Consented("--no-ads", "--debug-build");
				int before = Gold;
				play.Do("key Space", "wait 0.5", "quit");
				Assert.Equal(before + 100, Gold);
				Assert.Contains("CHEAT : ADD 100 GOLDS SAVED : True", play.Log);
				Isolated.Carried = play.DataDir;
				AppDomain.CurrentDomain.SetData("tools.gold", Gold);
			});
			Isolated.Run(() => {
				Play play = new Play(Isolated.Carried, "--no-ads");
				play.Do("wait 3");
				Assert.Equal((int)AppDomain.CurrentDomain.GetData("tools.gold"), Gold);
				play.Do("key Space", "wait 0.5");
				Assert.Equal((int)AppDomain.CurrentDomain.GetData("tools.gold"), Gold);
				Assert.DoesNotContain("CHEAT", play.Log);
			});
		}
	}
}
