// Stand-in for the game engine (UnityEngine): scenes, built again by what the host registered with EngineLoop.RegisterScene.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded { get { return !string.IsNullOrEmpty(name); } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene { name = EngineLoop.s_ActiveScene };
		}

		// Clears the scene's objects (not those kept by DontDestroyOnLoad) and builds the named scene;
		// during a frame this happens at its end.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!EngineLoop.HasScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return;
			}
			EngineLoop.LoadScene(sceneName, mode == LoadSceneMode.Additive);
		}

		// The load happens at the end of the next frame; the operation is done then.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!EngineLoop.HasScene(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			EngineLoop.AddOperation(op, 1, () => EngineLoop.LoadSceneNow(sceneName, mode == LoadSceneMode.Additive));
			return op;
		}
	}
}
