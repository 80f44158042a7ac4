// Stand-in for Unity's AudioSource (UnityEngine): there is no sound device; it keeps its settings and counts a clip as playing for the clip's length.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		[SerializeField] float m_Volume = 1f;
		bool playing;
		float startTime;

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.unscaledTime - startTime < clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}
	}
}
