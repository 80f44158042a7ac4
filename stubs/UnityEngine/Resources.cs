// Stand-in for Unity's Resources (UnityEngine): prefabs registered by the Host, text assets read from data/Resources, blank placeholders for missing art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), Object> placeholders = new Dictionary<(Type, string), Object>();

		// The Host's part: what a scene's prefab would be, built in code on first load.
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			prefabBuilders[path] = build;
			prefabs.Remove(path);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type type)
		{
			if (type == typeof(GameObject)) return LoadPrefab(path);
			if (type == typeof(TextAsset))
			{
				string file = Path.Combine(Application.dataPath, "Resources", path + ".txt");
				return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
			}
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = LoadPrefab(path);
				return prefab != null ? prefab.GetComponent(type) : null;
			}
			// Any other type gives a blank, named placeholder here, kept per type and path; Unity
			// returns null when no asset is at the path.
			Object placeholder;
			if (!placeholders.TryGetValue((type, path), out placeholder))
			{
				placeholder = (Object)Activator.CreateInstance(type, true);
				placeholder.name = Path.GetFileName(path);
				placeholders[(type, path)] = placeholder;
			}
			return placeholder;
		}

		static GameObject LoadPrefab(string path)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab) && prefab != null) return prefab;
			Func<GameObject> build;
			if (!prefabBuilders.TryGetValue(path, out build)) return null;
			prefab = PlayerLoop.BuildAsset(build);
			prefabs[path] = prefab;
			return prefab;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = new List<Object>();
			IEnumerable<GameObject> all = PlayerLoop.LiveGameObjects().Concat(prefabs.Values.Where(p => p != null).SelectMany(p => p.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject));
			foreach (GameObject go in all)
			{
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.components.Where(c => type.IsInstanceOfType(c) && !c.destroyed));
			}
			if (type == typeof(GameObject)) return found.Cast<GameObject>().ToArray();
			return found.ToArray();
		}

	}
}
