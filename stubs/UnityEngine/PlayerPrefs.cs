// Stand-in for Unity's PlayerPrefs (UnityEngine): kept in PlayerPrefs.json in the save folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
					loadedFrom = path;
				}
				return values;
			}
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Every Set writes the file at once; Unity keeps changes in memory until Save or quit.
			Save();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			if (!Values.TryGetValue(key, out value) || value == null) return defaultValue;
			try { return (T)System.Convert.ChangeType(value, typeof(T)); }
			catch (System.Exception) { return defaultValue; }
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
		}
	}
}
