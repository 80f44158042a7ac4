// Stand-in for Unity's legacy Animation component (UnityEngine): plays its default clip in time and sends the clip's events to the object.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public List<AnimationClip> clips = new List<AnimationClip>();
		ClipPlayer playing;

		// Starts the default clip; one still playing goes on (no rewind).
		public bool Play()
		{
			if (clip == null) return false;
			if (playing == null || playing.clip != clip || playing.Ended) playing = new ClipPlayer(clip.name, clip, 0f);
			return true;
		}

		public void Stop()
		{
			playing = null;
		}

		public AnimationClip GetClip(string name)
		{
			return clips.FirstOrDefault(c => c != null && c.name == name);
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip.name != newName)
			{
				AnimationClip renamed = (AnimationClip)clip.ShallowCopy();
				renamed.name = newName;
				clip = renamed;
			}
			clips.RemoveAll(c => c != null && c.name == newName);
			clips.Add(clip);
		}

		internal void Step(float dt)
		{
			ClipPlayer player = playing;
			if (player == null) return;
			player.Advance(dt, gameObject, () => !destroyed && enabled && playing == player);
			if (playing == player && player.Ended) playing = null;
		}
	}
}
