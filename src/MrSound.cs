/*
 * Background music and one-shot effects go through two AudioSources owned by a single surviving
 * instance. Awake keeps the first MrSound as instance and destroys the game object of any later
 * one, and Start then begins the music if it is switched on. Every effect goes through PlayEffect,
 * which reads GameBoss's switch and volume afresh on each call.
 */
using UnityEngine;

/// <summary>
/// Music and sound effects, kept across scenes. Effects play only while GameBoss.sfxOn is set and
/// at GameBoss.sfxVolume; music only while GameBoss.musicOn is set; Vibrate only while
/// GameBoss.sfxVibrate is set.
/// </summary>
public class MrSound : MonoBehaviour
{
    public static MrSound instance;

    public AudioSource musicSource;
    public AudioSource sfxSource;

    public AudioClip templeHeal;
    public AudioClip levelUp;
    public AudioClip achievement;
    public AudioClip chestOpen;
    public AudioClip objectFound;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartMusic();
    }

    public void StartMusic()
    {
        if (GameBoss.musicOn)
        {
            musicSource.volume = GameBoss.musicVolume;
            musicSource.Play();
        }
    }

    public void PauseMusic()
    {
        musicSource.Pause();
    }

    /// <summary>
    /// Only the source changes here; the next StartMusic sets the volume back to
    /// GameBoss.musicVolume.
    /// </summary>
    public void ChangeMusicVolume(float volume)
    {
        musicSource.volume = volume;
    }

    /// <summary>
    /// All effects share sfxSource, so starting one stops any effect still playing on it.
    /// </summary>
    private void PlayEffect(AudioClip clip)
    {
        if (GameBoss.sfxOn)
        {
            sfxSource.volume = GameBoss.sfxVolume;
            sfxSource.clip = clip;
            sfxSource.Play();
        }
    }

    public void PlayTempleHeal()
    {
        PlayEffect(templeHeal);
    }

    public void PlayLevelUp()
    {
        PlayEffect(levelUp);
    }

    public void PlayAchievement()
    {
        PlayEffect(achievement);
    }

    public void PlayChestOpen()
    {
        PlayEffect(chestOpen);
    }

    public void PlayObjectFound()
    {
        PlayEffect(objectFound);
    }

    public void Vibrate()
    {
        if (GameBoss.sfxVibrate)
        {
            Handheld.Vibrate();
        }
    }
}
