// Stand-in for UnityEngine.SceneManagement: scenes are built by code registered with EngineHost.RegisterScene.
// A load happens at the start of the next frame; an async one waits there until allowSceneActivation is true.
namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; }
		public int buildIndex { get; }

		internal Scene(string name, int buildIndex) {
			this.name = name;
			this.buildIndex = buildIndex;
		}
	}

	public static class SceneManager {
		public static Scene GetActiveScene() {
			return EngineHost.activeScene;
		}

		public static void LoadScene(string sceneName) {
			LoadSceneAsync(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			if (!EngineHost.scenes.ContainsKey(sceneName)) {
				Debug.Log("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation { sceneName = sceneName, progress = 0.9f };
			EngineHost.pendingLoads.Add(op);
			return op;
		}
	}
}
