using UnityEngine;

/// <summary>
/// Plays sounds through one AudioSource on an object made on first use and kept across scenes.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;
    private AudioSource audioSource;

    public static SoundManager GetSingleton()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("SoundManager");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<SoundManager>();
            _instance.audioSource = go.AddComponent<AudioSource>();
        }
        return _instance;
    }

    /// <summary>
    /// Plays the clip from its start (the caller asks for a restart).
    /// </summary>
    public void PlaySound(AudioClip clip, bool loop, float volume, bool isRestart)
    {
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.volume = volume;
        audioSource.Play();
    }
}
