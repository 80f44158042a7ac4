// Stand-in for Unity's serializer (UnityEngine): fills a new component's null serialized fields as a scene would,
// and clones objects for Instantiate (serialized fields copied, references inside the clone pointed at the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (IsSerializable(f.FieldType)) list.Add(f);
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
			return t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") || t.Assembly == engine && t.IsValueType;
		}

		static bool IsElement(Type t)
		{
			return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t);
		}

		static bool IsPlainClass(Type t)
		{
			return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(IList).IsAssignableFrom(t);
		}

		public static void FillNullFields(Component component)
		{
			if (component.GetType().Assembly == engine) return;
			Fill(component, component.GetType(), component.gameObject, 0);
		}

		static void Fill(object target, Type type, GameObject owner, int depth)
		{
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (f.DeclaringType.Assembly == engine) continue;
				Type ft = f.FieldType;
				object value = f.GetValue(target);
				if (value == null)
				{
					// A field hidden from the inspector could not have been wired in a scene.
					if (typeof(Object).IsAssignableFrom(ft) && f.GetCustomAttribute<HideInInspector>() != null) continue;
					value = Blank(ft, f.Name, owner, depth);
					if (value != null) f.SetValue(target, value);
				}
				else if (IsPlainClass(ft) && depth < 4)
				{
					Fill(value, value.GetType(), owner, depth + 1);
				}
			}
		}

		static object Blank(Type ft, string name, GameObject owner, int depth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			// An unassigned GameObject, engine component or asset field gets a new blank object
			// here; in Unity an unassigned object reference stays null.
			if (ft == typeof(GameObject)) return BlankChild(name, owner);
			if (typeof(Component).IsAssignableFrom(ft))
			{
				if (ft.Assembly != engine || ft.IsAbstract) return null;
				GameObject child = BlankChild(name, owner);
				if (typeof(Transform).IsAssignableFrom(ft)) return child.transform;
				Component blank = child.AddComponent(ft);
				if (blank is Collider collider) collider.enabled = false;
				return blank;
			}
			if (typeof(Object).IsAssignableFrom(ft))
			{
				if (ft.IsAbstract || ft.GetConstructor(Type.EmptyTypes) == null) return null;
				var asset = (Object)Activator.CreateInstance(ft);
				asset.name = name;
				return asset;
			}
			if (IsPlainClass(ft) && depth < 4 && ft.GetConstructor(Type.EmptyTypes) != null)
			{
				object instance = Activator.CreateInstance(ft);
				Fill(instance, ft, owner, depth + 1);
				return instance;
			}
			return null;
		}

		static GameObject BlankChild(string name, GameObject owner)
		{
			var child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			return child;
		}
	}

	internal static class Cloner
	{
		public static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.ShallowCopy();
			var map = new Dictionary<Object, Object>();
			GameObject clone = null;
			PlayerLoop.Load(() =>
			{
				clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				foreach (var pair in map.ToList())
				{
					if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
				}
				if (parent != null) clone.transform.SetParent(parent, worldSpace && position == null);
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
				foreach (var pair in map)
				{
					if (pair.Value is MonoBehaviour mb) PlayerLoop.ComponentAdded(mb);
				}
			});
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var clone = new GameObject(source.name);
			clone.SetActiveSilently(source.activeSelf);
			clone.tag = source.tag;
			clone.layer = source.layer;
			map[source] = clone;
			map[source.transform] = clone.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = clone;
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childClone = CloneTree(child.gameObject, map);
				childClone.transform.parentTransform = clone.transform;
				clone.transform.children.Add(childClone.transform);
			}
			return clone;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(from.GetType()))
			{
				f.SetValue(to, Copy(f.GetValue(from), map));
			}
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
		}

		static object Copy(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string) return value;
			if (value is Array array)
			{
				var copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(Copy(item, map));
				return copy;
			}
			if (t.IsValueType || t.GetConstructor(Type.EmptyTypes) == null) return value;
			object instance = Activator.CreateInstance(t);
			if (value is Events.UnityEvent calls) calls.CopyTo((Events.UnityEvent)instance, target => (Object)Copy(target, map));
			foreach (FieldInfo f in Serialization.SerializedFields(t))
			{
				f.SetValue(instance, Copy(f.GetValue(value), map));
			}
			return instance;
		}
	}
}
