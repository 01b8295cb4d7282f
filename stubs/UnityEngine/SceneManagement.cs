// Stand-in for UnityEngine.SceneManagement: scenes by name. The host's own scene is open at start;
// an additive load opens a scene the host added to the build, on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool isLoaded => SceneManager.loaded.Contains(name);
	}

	public static class SceneManager
	{
		internal static List<string> loaded = new List<string>();
		static Dictionary<string, Action> build = new Dictionary<string, Action>();
		static string active;

		public static int sceneCount => loaded.Count;
		public static Scene GetSceneAt(int index) => new Scene { name = loaded[index] };
		public static Scene GetSceneByName(string name) => loaded.Contains(name) ? new Scene { name = name } : default;
		public static Scene GetActiveScene() => new Scene { name = active };

		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.isLoaded) { return false; }
			active = scene.name;
			return true;
		}

		/// <summary>The stand-in's own: adds a scene to the build; its builder makes its objects.</summary>
		public static void AddToBuild(string name, Action builder) => build[name] = builder;

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (!build.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			// Opens on the next frame: a one-frame loader object does it in its Update.
			new GameObject("SceneLoader").AddComponent<SceneLoader>().sceneName = sceneName;
		}

		internal static void Reset(string sceneName)
		{
			loaded = new List<string> { sceneName };
			build.Clear();
			active = sceneName;
		}

		class SceneLoader : MonoBehaviour
		{
			public string sceneName;

			void Update()
			{
				string previous = active;
				loaded.Add(sceneName);
				active = sceneName;
				build[sceneName]();
				active = previous;
				Destroy(gameObject);
			}
		}
	}
}
