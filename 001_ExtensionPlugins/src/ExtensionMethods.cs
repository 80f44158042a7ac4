using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExtensionPlugins
{
	// The extension form in which the game's scripts call Extension's helpers.
	public static class ExtensionMethods
	{
		/// <summary>
		/// Thin wrappers only, so behaviour changes belong in Extension and Master rather than
		/// here.
		/// </summary>
		public static T DeserializeObject<T>(this string value)
		{
			return Extension.DeserializeObject<T>(value);
		}

		public static string SerializeObject(this object value)
		{
			return Extension.SerializeObject(value);
		}

		public static GameObject GetChildByName(this GameObject parent, string childName, bool alsoInactiveGameObject = false)
		{
			return Extension.GetChildByName(parent, childName, alsoInactiveGameObject);
		}

		public static GameObject AddChild(this GameObject parent, GameObject child, float scale = -1, Transform position = null)
		{
			return Extension.AddChild(parent, child, scale, position);
		}

		public static void ClearAllChilds(this GameObject go)
		{
			Extension.ClearAllChilds(go);
		}

		public static void WaitAndDo(this MonoBehaviour monoBehaviour, float time, Action onComplete, bool ignoreTimeScale = false)
		{
			Extension.WaitAndDo(time, onComplete, monoBehaviour, ignoreTimeScale);
		}

		/// <summary>
		/// The float receiver is the wait time, so a call reads as 2f.WaitAndDo(...).
		/// </summary>
		public static void WaitAndDo(this float time, Action onComplete, MonoBehaviour monoBehaviour = null, bool ignoreTimeScale = false)
		{
			Extension.WaitAndDo(time, onComplete, monoBehaviour, ignoreTimeScale);
		}

		/// <summary>
		/// The GameObject receiver is not passed on; only monoBehaviour, which may be null, reaches
		/// Extension.WaitAndDo.
		/// </summary>
		public static void WaitAndDo(this GameObject go, float time, Action onComplete, MonoBehaviour monoBehaviour = null, bool ignoreTimeScale = false)
		{
			Extension.WaitAndDo(time, onComplete, monoBehaviour, ignoreTimeScale);
		}

		public static object CloneObject(this object obj)
		{
			return Master.CloneObject(obj);
		}

		public static void Shuffle<T>(this IList<T> list)
		{
			// Fisher-Yates shuffle from the end: each slot swaps with a random slot at or before
			// it. Lists of zero or one item are left unchanged.
			for (int i = list.Count - 1; i > 0; i--)
			{
				// The int overload of Range excludes its upper bound, so j runs from 0 to i.
				int j = UnityEngine.Random.Range(0, i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}
	}
}
