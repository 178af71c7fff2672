using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent music and sound player, kept as a single instance across scenes.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance = null;

    public AudioSource musicSource;
    public AudioSource sfxSource;
    public AudioClip winningSound;

    public List<AudioClip> firstPlanetMusicList_Day = new List<AudioClip>();
    public List<AudioClip> firstPlanetMusicList_Night = new List<AudioClip>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void PlaySound(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }

    public void PlayWinningSound()
    {
        sfxSource.PlayOneShot(winningSound);
    }

    /// <summary>
    /// A null clip stops the music.
    /// </summary>
    public void ChangeMusic(AudioClip clip)
    {
        musicSource.clip = clip;
        if (clip)
        {
            musicSource.Play();
        }
        else
        {
            musicSource.Stop();
        }
    }

    /// <summary>
    /// A random index into the list.
    /// </summary>
    public int ChooseRandomMusic(List<AudioClip> musicList)
    {
        return Random.Range(0, musicList.Count);
    }
}
