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
    /// With isRestart false a clip that is already playing goes on; otherwise it starts again.
    /// </summary>
    public void PlaySound(AudioClip clip, bool loop, float volume, bool isRestart)
    {
        if (!isRestart && audioSource.clip == clip && audioSource.isPlaying)
        {
            return;
        }
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.volume = volume;
        audioSource.Play();
    }
}
