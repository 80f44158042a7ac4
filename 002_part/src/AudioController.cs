using UnityEngine;

// The game's sounds and background music, and the player's sound and music switches (kept in PlayerPrefs).
public class AudioController : Singleton<AudioController>
{
    const string SOUNDSPATH = "Audio/Sounds/";
    const string MUSICSPATH = "Audio/Musics/";
    const string KEYSOUNDON = "isSoundOn";
    const string KEYMUSICON = "isMusicOn";

    public float defaultSoundVolume = 1f;

    AudioSource soundSource;
    AudioSource musicSource;
    public string currentMusic = string.Empty;

    public bool isSoundOn
    {
        // Both switches read as on until the player first saves one.
        get { return PlayerPrefs.GetInt(KEYSOUNDON, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(KEYSOUNDON, value ? 1 : 0);
            PlayerPrefs.Save();
            // Turning sound back on plays nothing again; only later PlaySound calls are heard.
            if (!value && soundSource != null)
            {
                soundSource.Stop();
            }
        }
    }

    public bool isMusicOn
    {
        get { return PlayerPrefs.GetInt(KEYMUSICON, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(KEYMUSICON, value ? 1 : 0);
            PlayerPrefs.Save();
            if (musicSource == null)
            {
                return;
            }
            // Turning music on resumes only a clip that was already loaded while music was off.
            if (value && musicSource.clip != null)
            {
                musicSource.Play();
            }
            else if (!value)
            {
                musicSource.Stop();
            }
        }
    }

    void Awake()
    {
        // Two sources, so a sound effect never replaces the music. Only the music loops.
        soundSource = gameObject.AddComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
    }

    // volume -1 plays at the default volume; isOneShot plays over the sound already playing instead of replacing it.
    public void PlaySound(string soundName, float volume = -1f, bool isOneShot = false)
    {
        if (!isSoundOn)
        {
            return;
        }

        // A missing clip is silently skipped. For example, "Shot" loads Audio/Sounds/Shot.
        AudioClip clip = Resources.Load<AudioClip>(SOUNDSPATH + soundName);
        if (clip == null)
        {
            return;
        }
        if (volume < 0)
        {
            volume = defaultSoundVolume;
        }

        if (isOneShot)
        {
            soundSource.PlayOneShot(clip, volume);
        }
        else
        {
            soundSource.clip = clip;
            soundSource.volume = volume;
            soundSource.Play();
        }
    }

    // The same music already playing goes on.
    public void PlayBackgroundMusic(string musicName, float volume = 1f)
    {
        musicSource.volume = volume;
        // The volume is applied even on this early return. The same name reloads only when its
        // clip is missing, or when music is on but stopped.
        if (currentMusic == musicName && musicSource.clip != null && (musicSource.isPlaying || !isMusicOn))
        {
            return;
        }

        currentMusic = musicName;
        // A name that loads no clip leaves the source empty, and nothing plays.
        musicSource.clip = Resources.Load<AudioClip>(MUSICSPATH + musicName);
        if (isMusicOn && musicSource.clip != null)
        {
            musicSource.Play();
        }
    }

    public void StopBackgroundMusic()
    {
        // With currentMusic cleared, the next PlayBackgroundMusic call always loads its clip.
        currentMusic = string.Empty;
        musicSource.Stop();
        musicSource.clip = null;
    }
}
