using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects by name and the cross-faded background music. The mute flags are kept in
/// PlayerPrefs, so the settings screens show what the player chose last time.
/// </summary>
public class FarmSoundManager : MonoBehaviour
{
    private const string BG_MUTED_KEY = "IsBGMuted";
    private const string SFX_MUTED_KEY = "IsSFXMuted";
    /// <summary>
    /// Music volume while damped, e.g. during a farm frenzy.
    /// </summary>
    private const float DAMPED_MUSIC_VOLUME = 0.3f;

    public FarmSound[] Sounds;
    public FarmSound BGMusic;

    private static FarmSoundManager instance;

    private Dictionary<int, FarmSound> soundTable;
    private Dictionary<int, AudioSource> voices = new Dictionary<int, AudioSource>();
    private BGMusicSource music;
    private bool musicDamped;
    private bool musicStopped;
    private GameObject sceneWhenStopped;

    public static FarmSoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("FarmSoundManager").AddComponent<FarmSoundManager>();
            }
            return instance;
        }
    }

    public bool IsBGMuted
    {
        get { return PlayerPrefs.GetInt(BG_MUTED_KEY, 0) != 0; }
        set
        {
            PlayerPrefs.SetInt(BG_MUTED_KEY, value ? 1 : 0);
            if (value)
            {
                fadeOutMusic();
            }
            else
            {
                startMusic();
            }
        }
    }

    public bool IsSFXMuted
    {
        get { return PlayerPrefs.GetInt(SFX_MUTED_KEY, 0) != 0; }
        set
        {
            PlayerPrefs.SetInt(SFX_MUTED_KEY, value ? 1 : 0);
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        // Hashes are taken in this process, the same way the callers hash the names.
        soundTable = new Dictionary<int, FarmSound>();
        if (Sounds != null)
        {
            foreach (FarmSound sound in Sounds)
            {
                soundTable[sound.Name.GetHashCode()] = sound;
            }
        }
    }

    void Start()
    {
        startMusic();
    }

    void Update()
    {
        // Music stopped for a screen (e.g. the lose jingle) comes back once that scene is gone.
        if (musicStopped && sceneWhenStopped == null)
        {
            musicStopped = false;
            startMusic();
        }

        if (musicDamped && music != null)
        {
            AudioSource source = music.GetComponent<AudioSource>();
            if (source != null && source.volume > DAMPED_MUSIC_VOLUME)
            {
                source.volume = DAMPED_MUSIC_VOLUME;
            }
        }
    }

    /// <summary>
    /// Plays the sound whose name hashes to soundNameHash; unknown names and muted effects play
    /// nothing. A sound that is still playing restarts.
    /// </summary>
    public void Play(int soundNameHash)
    {
        FarmSound sound;
        if (IsSFXMuted || !soundTable.TryGetValue(soundNameHash, out sound) || sound.clips == null || sound.clips.Length == 0)
        {
            return;
        }

        AudioSource voice;
        if (!voices.TryGetValue(soundNameHash, out voice))
        {
            voice = gameObject.AddComponent<AudioSource>();
            voices.Add(soundNameHash, voice);
        }
        voice.clip = sound.clips[Random.Range(0, sound.clips.Length)];
        voice.loop = false;
        voice.Play();
    }

    public void Play(FCSoundEvent soundEvent)
    {
        Play(soundEvent.ToString().GetHashCode());
    }

    /// <summary>
    /// Fades the background music in, unless it is muted or already playing.
    /// </summary>
    public void startMusic()
    {
        musicStopped = false;
        if (IsBGMuted || music != null || BGMusic == null || BGMusic.clips == null || BGMusic.clips.Length == 0)
        {
            return;
        }

        music = new GameObject("BGMusic").AddComponent<BGMusicSource>();
        music.BGMusic = BGMusic;
        music.transform.parent = transform;
        musicDamped = false;
    }

    /// <summary>
    /// Fades the music out for the current screen; it starts again with the next scene or the
    /// next startMusic.
    /// </summary>
    public void stopMusic()
    {
        fadeOutMusic();
        sceneWhenStopped = GameObject.Find("SceneHolder");
        musicStopped = sceneWhenStopped != null;
    }

    public void dampMusic()
    {
        musicDamped = true;
    }

    public void undampMusic()
    {
        if (!musicDamped)
        {
            return;
        }

        musicDamped = false;
        if (music != null)
        {
            AudioSource source = music.GetComponent<AudioSource>();
            if (source != null)
            {
                source.volume = 1f;
            }
        }
    }

    private void fadeOutMusic()
    {
        if (music != null)
        {
            music.FadeOut();
            music = null;
        }
    }
}

/// <summary>
/// Sounds played by event rather than by name; each plays the FarmSound of the same name.
/// </summary>
public enum FCSoundEvent
{
    FCSidePanelIn,
    FCSidePanelOut
}
