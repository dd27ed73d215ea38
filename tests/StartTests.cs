/*
 * Loads two additive scenes through SceneList.Load, the second marked main, and checks that the
 * callback runs once, after the second scene, even while an unrelated scene loads alongside.
 */
using quarefen.scenesmanagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace tests {
	public class StartTests {
		[Fact]
		public void SceneListCallsBackOnceAfterItsLastScene() => Isolated.Run(() => {
			Play play = new Play();
			Engine.SceneBuilders["First"] = s => new GameObject("first");
			Engine.SceneBuilders["Second"] = s => new GameObject("second");
			Engine.SceneBuilders["Other"] = s => new GameObject("other");
			string lastLoaded = null;
			SceneManager.sceneLoaded += (s, mode) => lastLoaded = s.name;
			SceneList list = ScriptableObject.CreateInstance<SceneList>();
			list.loadAdditive = true;
			list.scenesToLoad.Add(new SceneItem { scene = "First", enabled = true });
			list.scenesToLoad.Add(new SceneItem { scene = "Second", enabled = true, isMainScene = true });
			int calls = 0;
			SceneList.Load(list, true, () => {
				calls++;
				Assert.Equal("Second", lastLoaded);
			});
			// The unrelated scene loaded in the meantime must not fire the callback again.
			SceneManager.LoadSceneAsync("Other", LoadSceneMode.Additive);
			play.Do("wait 1");
			Assert.Equal(1, calls);
			// The main scene becomes active, and the first stays loaded alongside it.
			Assert.Equal("Second", SceneManager.GetActiveScene().name);
			Assert.NotNull(GameObject.Find("first"));
		});
	}
}
