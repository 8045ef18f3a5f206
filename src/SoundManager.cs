/*
 * Persistent audio singleton: the first instance survives scene loads and later copies destroy
 * themselves. Each Sound is looked up in soundArray to get a clip and its own volume factor.
 * playSound builds a throwaway 3D AudioSource object that is destroyed after the clip's length,
 * while a single looping source plays music. hold and footstep sounds are rate-limited through
 * timestamps in timerDict, and hold also has its volume ramped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    public enum Sound
    {
        laser,
        enemyLaser,
        doorClose,
        doorOpen,
        door,
        hold,
        blink,
        hit,
        dying,
        playerHit,
        dungeonMusic,
        step1,
        step2,
        metalStep1,
        buttonHover,
        buttonClick,
        batonSwing,
        heal,
    }

    /// <summary>
    /// Serializable so soundArray entries can be filled in the Inspector.
    /// </summary>
    [Serializable]

    public class SoundAudioClip
    {
        public Sound sound;
        public AudioClip clip;
        /// <summary>
        /// Multiplied by volume to give the source's volume.
        /// </summary>
        public float indVolume;
    }

    public SoundAudioClip[] soundArray;
    private Dictionary<Sound, float> timerDict;
    public float volume;
    private GameObject musicPlayer;
    private AudioSource musicSource;

    /// <summary>
    /// Reuses one looping source and creates it if missing; a new call replaces the current track.
    /// </summary>
    public void playMusic(Sound sound)
    {
        if (musicPlayer == null)
        {
            musicPlayer = new GameObject("Music");
            musicSource = musicPlayer.AddComponent<AudioSource>();
        }

        SoundAudioClip SAC = getSAC(sound);

        musicSource.clip = SAC.clip;
        musicSource.volume = volume * SAC.indVolume;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void pauseMusic()
    {
        musicSource.Pause();
    }

    public void stopMusic()
    {
        musicSource.Stop();
    }

    public void playSound(Sound sound, Vector2 position)
    {
        if (!canPlaySound(sound)) return;

        GameObject soundGameObject = new GameObject("Sound");
        soundGameObject.transform.position = position;
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        SoundAudioClip SAC = getSAC(sound);
        audioSource.clip = SAC.clip;

        // Fully 3D, with linear falloff to silence at 100 units and no Doppler shift.
        audioSource.maxDistance = 100;
        audioSource.spatialBlend = 1;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0f;
        audioSource.volume = volume * SAC.indVolume;

        if (sound == Sound.hold) StartCoroutine(rampVolume(audioSource));

        audioSource.Play();
        // The object lives exactly one clip length.
        Destroy(soundGameObject, audioSource.clip.length);
    }

    /// <summary>
    /// Ramps volume up over length*40 frames and down over length*20 frames; the speed depends on
    /// frame rate, not clip time, so the ramp stops once the sound's object is destroyed.
    /// </summary>
    private IEnumerator rampVolume(AudioSource source)
    {
        float length = source.clip.length;
        // Example: a 2 s clip at volume 0.5 rises by 0.00625 per frame for 80 frames, then falls
        // by 0.0125 per frame for 40 frames.
        float increaseAmount = source.volume / (length * 40f);
        float decreaseAmount = source.volume / (length * 20f);
        source.volume = 0;

        for (int i = 0; i < length * 40f && source != null; i++)
        {
            source.volume += increaseAmount;
            yield return null;
        }

        for (int i = 0; i < length * 20f && source != null; i++)
        {
            source.volume -= decreaseAmount;
            yield return null;
        }
    }

    /// <summary>
    /// Same as the positioned overload, but the object stays at the world origin.
    /// </summary>
    public void playSound(Sound sound)
    {
        if (!canPlaySound(sound)) return;

        GameObject soundGameObject = new GameObject("Sound");
        AudioSource audioSource = soundGameObject.AddComponent<AudioSource>();
        SoundAudioClip SAC = getSAC(sound);
        audioSource.clip = SAC.clip;

        audioSource.maxDistance = 100;
        audioSource.spatialBlend = 1;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.dopplerLevel = 0f;
        audioSource.volume = volume * SAC.indVolume;

        if (sound == Sound.hold) StartCoroutine(rampVolume(audioSource));

        audioSource.Play();
        Destroy(soundGameObject, audioSource.clip.length);
    }

    /// <summary>
    /// Sounds not listed here always play. hold plays at most once per 0.3 s, and each footstep
    /// once per 1/playerSpeed seconds, so speed 4 allows one every 0.25 s.
    /// </summary>
    private bool canPlaySound(Sound sound)
    {
        bool play = true;
        switch (sound)
        {
            case Sound.hold:
                play = checkDict(sound, .3f);
                break;
            case Sound.step1:
                play = checkDict(sound, 1f / LevelInfo.Instance.getPlayerSpeed());
                break;
            case Sound.step2:
                play = checkDict(sound, 1f / LevelInfo.Instance.getPlayerSpeed());
                break;
        }
        return play;
    }

    /// <summary>
    /// Returns true only if the sound has a timestamp and more than timeDelay has passed since it;
    /// the timestamp then moves to now. A sound without an entry is always refused.
    /// </summary>
    private bool checkDict(Sound sound, float timeDelay)
    {
        if (timerDict.ContainsKey(sound))
        {
            if (timerDict[sound] + timeDelay < Time.time)
            {
                timerDict[sound] = Time.time;
                return true;
            }
            else return false;
        }
        else return false;
    }

    /// <summary>
    /// Linear search of soundArray; a missing sound logs an error and returns null.
    /// </summary>
    private SoundAudioClip getSAC(Sound sound)
    {
        foreach (SoundAudioClip clip in soundArray)
        {
            if (clip.sound == sound)
            {
                return clip;
            }
        }
        Debug.LogError("Sound " + sound + " was not found.");
        return null;
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);
        }
        else if (Instance != this)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        // Entries start at 0, so rate-limited sounds are refused until Time.time exceeds their
        // delay.
        timerDict = new Dictionary<Sound, float>();
        timerDict[Sound.hold] = 0f;
        timerDict[Sound.step1] = 0f;
        timerDict[Sound.step2] = 0f;
        timerDict[Sound.metalStep1] = 0f;
        // The music object is also kept across scene loads.
        musicPlayer = new GameObject("Music");
        musicSource = musicPlayer.AddComponent<AudioSource>();
        DontDestroyOnLoad(musicPlayer);
    }
}
