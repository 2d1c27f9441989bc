// Stand-in for the engine's scene manager: loading a scene replaces the loaded scenes' objects (not those kept
// with DontDestroyOnLoad) by what the host registered for it (Engine.RegisterScene); loads finish on the next frame.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal int handle;

		public string name => SceneManager.Info(handle)?.name;
		public int buildIndex => SceneManager.Info(handle)?.index ?? -1;
		public bool isLoaded => SceneManager.Info(handle)?.loaded ?? false;
		public bool IsValid() => SceneManager.Info(handle) != null;

		public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
		public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
		public override bool Equals(object o) => o is Scene s && s.handle == handle;
		public override int GetHashCode() => handle;
	}

	public static class SceneManager
	{
		internal sealed class SceneInfo
		{
			public string name;
			public int index;
			public bool loaded;
		}

		static readonly Dictionary<int, SceneInfo> infos = new Dictionary<int, SceneInfo>();
		static readonly List<int> loaded = new List<int>();
		static int nextHandle;
		static int active;
		static int loading;

		internal static Scene KeepScene => new Scene { handle = -1 };

		static SceneManager() { Reset(); }

		internal static void Reset()
		{
			infos.Clear();
			loaded.Clear();
			infos[-1] = new SceneInfo { name = "DontDestroyOnLoad", index = -1, loaded = true };
			nextHandle = 1;
			loading = 0;
			// The starting active scene is empty, nameless and of build index -1, while a Unity
			// player starts in the scene of build index 0; the host must load that scene itself,
			// as GameRun.Title does.
			active = Loading("", -1, LoadSceneMode.Single).handle;
		}

		internal static SceneInfo Info(int handle) => infos.TryGetValue(handle, out SceneInfo i) ? i : null;

		internal static Scene SceneForNewObjects() => new Scene { handle = loading != 0 ? loading : active };

		internal static List<Scene> LoadedScenes() => loaded.ConvertAll(h => new Scene { handle = h });

		internal static Scene Loading(string name, int index, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (int h in loaded)
					infos[h].loaded = false;
				loaded.Clear();
			}
			int handle = nextHandle++;
			infos[handle] = new SceneInfo { name = name, index = index, loaded = true };
			loaded.Add(handle);
			if (mode == LoadSceneMode.Single)
				active = handle;
			loading = handle;
			return new Scene { handle = handle };
		}

		internal static void Loaded(Scene scene, LoadSceneMode mode) { loading = 0; }

		internal static void Unloaded(Scene scene)
		{
			infos[scene.handle].loaded = false;
			loaded.Remove(scene.handle);
			if (active == scene.handle && loaded.Count > 0)
				active = loaded[0];
		}

		public static int sceneCount => loaded.Count;

		public static Scene GetActiveScene() => new Scene { handle = active };

		public static void LoadScene(int sceneBuildIndex) => Engine.QueueLoad(null, sceneBuildIndex, LoadSceneMode.Single);
		public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, -1, LoadSceneMode.Single);
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Engine.QueueLoad(null, sceneBuildIndex, mode);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, -1, mode);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.QueueLoad(null, sceneBuildIndex, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.QueueLoad(sceneName, -1, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.QueueLoad(null, sceneBuildIndex, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Engine.QueueLoad(sceneName, -1, mode);

		public static AsyncOperation UnloadSceneAsync(Scene scene) => Engine.QueueUnload(scene);

		public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
		{
			foreach (int h in loaded)
				if (infos[h].index == sceneBuildIndex)
					return Engine.QueueUnload(new Scene { handle = h });
			return Engine.QueueUnload(default(Scene));
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			foreach (int h in loaded)
				if (infos[h].name == sceneName)
					return Engine.QueueUnload(new Scene { handle = h });
			return Engine.QueueUnload(default(Scene));
		}
	}
}
