// Stand-in for Unity's GameObject (UnityEngine): components, activation, tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal bool dontDestroyOnLoad;
		internal int sceneHandle;
		bool active = true;
		Transform ownTransform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isAsset = PlayerLoop.buildingAssets > 0;
			sceneHandle = SceneManager.activeSceneHandle;
			// Every object gets a RectTransform in this stub, where Unity gives a plain Transform
			// to objects created this way.
			ownTransform = new RectTransform();
			ownTransform.gameObject = this;
			this.components.Add(ownTransform);
			if (!isAsset) PlayerLoop.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform
		{
			get { return ownTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return active; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !active) return false;
				Transform parent = ownTransform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public Scene scene
		{
			get
			{
				if (isAsset) return default(Scene);
				GameObject root = ownTransform.root.gameObject;
				return root.dontDestroyOnLoad ? Scene.DontDestroyOnLoadScene : SceneManager.SceneByHandle(root.sceneHandle);
			}
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool wasActive = activeInHierarchy;
			active = value;
			PlayerLoop.ActivationChanged(this, wasActive);
		}

		internal void SetActiveSilently(bool value)
		{
			active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			// Adding a Transform hands back the existing one in this stub; Unity refuses a second
			// Transform and returns null.
			if (componentType == typeof(Transform) || componentType == typeof(RectTransform)) return ownTransform;
			var component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObject = this;
			components.Add(component);
			Serialization.FillNullFields(component);
			PlayerLoop.ComponentAdded(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T t && !c.destroyed) return t;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		// The object itself is searched whether it is active or not, as in Unity.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T own = GetComponent<T>();
			return own != null ? own : GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			CollectInChildren(this, includeInactive, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !go.activeInHierarchy && !go.isAsset) return;
			if (go.isAsset && !includeInactive && !go.active) return;
			found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
			foreach (Transform child in go.transform.children.ToList())
			{
				CollectInChildren(child.gameObject, includeInactive, found);
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public static GameObject Find(string name)
		{
			// A leading slash is dropped in this stub, so "/A/B" also matches when A has a parent;
			// in Unity it matches only when A is a root object.
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in PlayerLoop.LiveGameObjects())
			{
				if (!go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool matches = true;
				for (int i = path.Length - 2; i >= 0 && matches; i--)
				{
					t = t.parent;
					matches = t != null && t.name == path[i];
				}
				if (matches) return go;
			}
			return null;
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				if (c is MonoBehaviour mb && !c.destroyed)
				{
					received |= Messages.Send(mb, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
			}
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
