// Stand-in for the Unity player's frame loop (UnityEngine): lifecycle messages, coroutines, invokes, deferred destroy and scene switches.
// The Host (and tests) drive it with PlayerLoop.Tick, one call a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static int buildingAssets;
		static int loadDepth;
		static bool inTick;
		static readonly List<GameObject> liveObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
		static string pendingScene;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
			public float repeatRate;
		}

		// Builds prefabs: objects made inside run no lifecycle and belong to no scene.
		public static T BuildAsset<T>(Func<T> build)
		{
			buildingAssets++;
			try { return build(); }
			finally { buildingAssets--; }
		}

		// Everything made inside is awoken together afterwards, as a scene's objects are on load.
		public static void Load(Action build)
		{
			loadDepth++;
			try { build(); }
			finally
			{
				loadDepth--;
				if (loadDepth == 0) AwakePending();
			}
		}

		static void AwakePending()
		{
			while (pendingAwake.Count > 0)
			{
				var list = pendingAwake.ToList();
				pendingAwake.Clear();
				foreach (MonoBehaviour mb in list)
				{
					if (!mb.destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
				}
			}
		}

		internal static void Register(GameObject go)
		{
			liveObjects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			return liveObjects.Where(go => !go.destroyed).ToList();
		}

		public static IEnumerable<GameObject> RootGameObjects()
		{
			return LiveGameObjects().Where(go => go.transform.parent == null);
		}

		internal static void ComponentAdded(Component component)
		{
			var mb = component as MonoBehaviour;
			if (mb == null || component.gameObject.isAsset) return;
			behaviours.Add(mb);
			if (component.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb)
		{
			if (loadDepth > 0)
			{
				if (!pendingAwake.Contains(mb)) pendingAwake.Add(mb);
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Lifecycle(mb, "Awake");
			}
			if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Messages.Lifecycle(mb, "OnEnable");
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Messages.Lifecycle(mb, "OnDisable");
			}
		}

		internal static void ActivationChanged(GameObject go, bool wasActive)
		{
			if (go.isAsset || go.destroyed) return;
			bool nowActive = go.activeInHierarchy;
			if (wasActive == nowActive) return;
			foreach (GameObject member in Subtree(go).Where(g => g.activeSelf).ToList())
			{
				foreach (MonoBehaviour mb in member.components.OfType<MonoBehaviour>().ToList())
				{
					if (mb.destroyed) continue;
					if (nowActive)
					{
						if (member.activeInHierarchy) Wake(mb);
					}
					else
					{
						Sleep(mb);
						StopCoroutines(mb, c => true);
					}
				}
			}
		}

		// The object and its descendants that share its activation (inactive branches are left out).
		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
			{
				if (!child.gameObject.activeSelf) continue;
				foreach (GameObject g in Subtree(child.gameObject)) yield return g;
			}
		}

		static IEnumerable<GameObject> AllDescendants(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToList())
			{
				foreach (GameObject g in AllDescendants(child.gameObject)) yield return g;
			}
		}

		internal static void EnabledChanged(Behaviour behaviour)
		{
			var mb = behaviour as MonoBehaviour;
			if (mb == null || !mb.awoken || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled) Wake(mb);
			else Sleep(mb);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : -1f));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			var go = obj as GameObject;
			if (go != null)
			{
				var members = AllDescendants(go).ToList();
				foreach (GameObject member in members)
				{
					foreach (MonoBehaviour mb in member.components.OfType<MonoBehaviour>().ToList()) Sleep(mb);
				}
				foreach (GameObject member in members)
				{
					foreach (Component c in member.components.ToList()) DestroyComponent(c);
					member.destroyed = true;
				}
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				liveObjects.RemoveAll(g => g.destroyed);
				return;
			}
			var component = obj as Component;
			if (component != null)
			{
				// Destroying a Transform here destroys its whole GameObject. Unity refuses this,
				// logs an error and destroys nothing.
				if (component is Transform)
				{
					DestroyNow(component.gameObject);
					return;
				}
				if (component is MonoBehaviour mb) Sleep(mb);
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.awoken) Messages.Lifecycle(mb, "OnDestroy");
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			Await(c, c.routine.Current);
		}

		static void Await(Coroutine c, object instruction)
		{
			c.resumeFrame = Time.frameCount + 1;
			c.resumeTime = -1f;
			c.endOfFrame = false;
			c.waitingOn = null;
			if (instruction is WaitForSeconds wait)
			{
				c.resumeTime = Time.time + wait.seconds;
			}
			else if (instruction is WaitForEndOfFrame)
			{
				c.endOfFrame = true;
			}
			else if (instruction is Coroutine child)
			{
				if (!child.done)
				{
					c.waitingOn = child;
					child.parent = c;
				}
			}
			else if (instruction is IEnumerator nested)
			{
				Coroutine childRoutine = StartCoroutine(c.owner, nested);
				if (childRoutine != null && !childRoutine.done)
				{
					c.waitingOn = childRoutine;
					childRoutine.parent = c;
				}
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			Coroutine parent = c.parent;
			if (parent != null && !parent.done && parent.waitingOn == c)
			{
				parent.waitingOn = null;
				Step(parent);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner && match(c)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, time = Time.time + Math.Max(0f, time), repeatRate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			invokes.RemoveAll(i => i.owner == (object)owner && (methodName == null || i.methodName == methodName));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			return invokes.Any(i => i.owner == (object)owner && (methodName == null || i.methodName == methodName));
		}

		// The services' stand-ins answer on a later frame, as a network answer would.
		internal static void Later(Action answer)
		{
			later.Add(new KeyValuePair<int, Action>(Time.frameCount + 1, answer));
		}

		static void RunLater()
		{
			foreach (var entry in later.Where(e => e.Key <= Time.frameCount).ToList())
			{
				later.Remove(entry);
				try { entry.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void RequestSceneLoad(string sceneName)
		{
			if (inTick)
			{
				pendingScene = sceneName;
				return;
			}
			SwitchScene(sceneName);
		}

		static void SwitchScene(string sceneName)
		{
			foreach (GameObject root in RootGameObjects().Where(go => !go.dontDestroyOnLoad).ToList())
			{
				DestroyNow(root);
			}
			Load(() => SceneManager.Build(sceneName));
		}

		// One frame of the player loop, dt seconds of unscaled time.
		public static void Tick(float dt)
		{
			inTick = true;
			try
			{
				Time.Advance(dt);
				foreach (MonoBehaviour mb in Running())
				{
					if (mb.started || !mb.awoken) continue;
					mb.started = true;
					Messages.Lifecycle(mb, "Start");
				}
				// FixedUpdate and the physics step run exactly once per Tick, using the frame's
				// deltaTime. Unity runs them zero or more times a frame, at the fixed timestep.
				foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "FixedUpdate");
				Physics.Step(Time.deltaTime);
				RunLater();
				foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "Update");
				RunInvokes();
				foreach (Coroutine c in coroutines.ToList())
				{
					if (c.done || c.endOfFrame || c.waitingOn != null) continue;
					bool ready = c.resumeTime >= 0f ? Time.time >= c.resumeTime : Time.frameCount >= c.resumeFrame;
					if (ready) Step(c);
				}
				foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "LateUpdate");
				GUI.BeginFrame();
				foreach (MonoBehaviour mb in Running()) Messages.Lifecycle(mb, "OnGUI");
				foreach (Coroutine c in coroutines.Where(c => c.endOfFrame).ToList())
				{
					if (!c.done) Step(c);
				}
				foreach (var entry in destroyQueue.ToList())
				{
					if (entry.Value < 0f || Time.time >= entry.Value)
					{
						destroyQueue.Remove(entry);
						DestroyNow(entry.Key);
					}
				}
			}
			finally
			{
				inTick = false;
			}
			if (pendingScene != null)
			{
				string sceneName = pendingScene;
				pendingScene = null;
				SwitchScene(sceneName);
			}
		}

		static List<MonoBehaviour> Running()
		{
			return behaviours.Where(mb => !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy).ToList();
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToList())
			{
				if (!invokes.Contains(entry) || Time.time < entry.time) continue;
				if (entry.owner.destroyed)
				{
					invokes.Remove(entry);
					continue;
				}
				if (entry.repeatRate > 0f) entry.time += entry.repeatRate;
				else invokes.Remove(entry);
				Messages.Call(entry.owner, entry.methodName, new object[0], true);
			}
		}

		// Forgets every object, coroutine and invoke: a fresh player, as tests need.
		public static void Reset()
		{
			foreach (GameObject go in liveObjects.ToList()) DestroyNow(go);
			liveObjects.Clear();
			behaviours.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			later.Clear();
			pendingScene = null;
			loadDepth = 0;
			Time.Reset();
			SceneManager.Reset();
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int resumeFrame;
		internal float resumeTime = -1f;
		internal bool endOfFrame;
		internal Coroutine waitingOn;
		internal Coroutine parent;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
