// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): scenes are builders the Host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal int handle;
		string sceneName;

		internal Scene(int handle, string name)
		{
			this.handle = handle;
			sceneName = name;
		}

		internal static readonly Scene DontDestroyOnLoadScene = new Scene(-1, "DontDestroyOnLoad");

		public string name { get { return sceneName; } }
		public bool IsValid() { return handle != 0; }

		public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
		public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
		public override bool Equals(object obj) { return obj is Scene s && s.handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	/// <summary>
	/// Only Single exists here; Unity's LoadSceneMode also has Additive.
	/// </summary>
	public enum LoadSceneMode { Single }

	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
		static int lastHandle;
		static Scene activeScene = new Scene(++lastHandle, "");
		static readonly List<Scene> scenes = new List<Scene>();

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static int activeSceneHandle { get { return activeScene.handle; } }

		// The Host's part: what a scene file would hold, built in code.
		public static void RegisterScene(string name, Action build)
		{
			builders.RemoveAll(b => b.Key == name);
			builders.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int BuildIndex(string name)
		{
			return builders.FindIndex(b => b.Key == name);
		}

		internal static Scene SceneByHandle(int handle)
		{
			return handle == activeScene.handle ? activeScene : scenes.FirstOrDefault(s => s.handle == handle);
		}

		public static Scene GetActiveScene()
		{
			return activeScene;
		}

		public static void LoadScene(string sceneName)
		{
			if (BuildIndex(sceneName) < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			PlayerLoop.RequestSceneLoad(sceneName);
		}

		internal static void Build(string sceneName)
		{
			activeScene = new Scene(++lastHandle, sceneName);
			scenes.Add(activeScene);
			Debug.Log("Scene loaded: " + sceneName);
			builders.First(b => b.Key == sceneName).Value();
			sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
		}

		internal static void Reset()
		{
			activeScene = new Scene(++lastHandle, "");
			scenes.Clear();
		}
	}
}
