// Stand-in for Unity's Animator, RuntimeAnimatorController, AnimationClip and AnimationEvent (UnityEngine): named states playing clips in time, clip events sent to the object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
	}

	public class AnimationClip : Object
	{
		public float length;
		public bool isLooping;
		readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
		}

		internal IEnumerable<AnimationEvent> SortedEvents()
		{
			return eventList.OrderBy(e => e.time).ToList();
		}
	}

	// The Host fills it: each clip is a state of the clip's name; emptyStates are states with no clip (e.g. "No-Animation").
	public class RuntimeAnimatorController : Object
	{
		public List<AnimationClip> clips = new List<AnimationClip>();
		public List<string> emptyStates = new List<string>();

		public AnimationClip[] animationClips
		{
			get { return clips.ToArray(); }
		}

		internal bool FindState(string stateName, out AnimationClip clip)
		{
			clip = clips.FirstOrDefault(c => c != null && c.name == stateName);
			return clip != null || emptyStates.Contains(stateName);
		}
	}

	public struct AnimatorStateInfo
	{
		internal int hash;

		public int shortNameHash { get { return hash; } }
	}

	// One clip playing in time: fires the clip's events as its time passes them, stops at the end unless looping.
	internal class ClipPlayer
	{
		public readonly string name;
		public readonly AnimationClip clip;
		public float time;
		bool fresh = true;

		public ClipPlayer(string name, AnimationClip clip, float time)
		{
			this.name = name;
			this.clip = clip;
			this.time = time;
		}

		public bool Ended
		{
			get { return clip == null || !clip.isLooping && time >= clip.length; }
		}

		// Events in (from, to] are sent, and those at the very start of a fresh play too; stillCurrent stops the round once an event changes the state.
		public void Advance(float delta, GameObject target, Func<bool> stillCurrent)
		{
			if (clip == null) return;
			float length = clip.length;
			float from = time;
			float to = time + Math.Max(0f, delta);
			if (!clip.isLooping) to = Math.Min(to, length);
			bool includeStart = fresh;
			fresh = false;
			time = to;
			if (to == from && !includeStart) return;
			int firstLoop = 0, lastLoop = 0;
			if (clip.isLooping && length > 0f)
			{
				firstLoop = (int)Math.Floor(from / length);
				lastLoop = (int)Math.Floor(to / length);
			}
			List<AnimationEvent> events = clip.SortedEvents().ToList();
			for (int loop = firstLoop; loop <= lastLoop; loop++)
			{
				foreach (AnimationEvent e in events)
				{
					float at = e.time + loop * length;
					if ((includeStart ? at < from : at <= from) || at > to) continue;
					if (target == null || !target.activeInHierarchy || !stillCurrent()) return;
					Fire(target, e);
				}
			}
		}

		void Fire(GameObject target, AnimationEvent e)
		{
			bool received = false;
			foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
			{
				string f = e.functionName;
				received |= Messages.Send(mb, f, e) || Messages.Send(mb, f, e.stringParameter);
			}
			if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' on object '" + target.name + "' has no receiver! Are you missing a component?");
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		readonly Dictionary<int, ClipPlayer> layers = new Dictionary<int, ClipPlayer>();

		public static int StringToHash(string name)
		{
			unchecked
			{
				uint hash = 2166136261;
				foreach (char ch in name ?? "") hash = (hash ^ ch) * 16777619;
				return (int)hash;
			}
		}

		// Without a controller nothing plays (quietly); a state the controller lacks is warned about, as Unity does.
		// The default normalizedTime leaves a state that is already current running.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (runtimeAnimatorController == null) return;
			AnimationClip clip;
			if (!runtimeAnimatorController.FindState(stateName, out clip))
			{
				Debug.LogWarning("Animator.GotoState: State could not be found");
				return;
			}
			int index = Math.Max(0, layer);
			ClipPlayer current;
			if (float.IsNegativeInfinity(normalizedTime) && layers.TryGetValue(index, out current) && current.name == stateName) return;
			float start = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			layers[index] = new ClipPlayer(stateName, clip, clip != null ? start * clip.length : 0f);
		}

		// The new state becomes current at once; the blend time is not modelled.
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTime);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			ClipPlayer current;
			return layers.TryGetValue(layerIndex, out current) ? new AnimatorStateInfo { hash = StringToHash(current.name) } : default(AnimatorStateInfo);
		}

		internal void Step(float dt)
		{
			foreach (var pair in layers.ToList())
			{
				ClipPlayer player = pair.Value;
				int index = pair.Key;
				player.Advance(dt * speed, gameObject, () => !destroyed && enabled && layers.TryGetValue(index, out ClipPlayer now) && now == player);
			}
		}
	}
}
