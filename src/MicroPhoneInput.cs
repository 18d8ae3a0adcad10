using UnityEngine;

/// <summary>
/// Voice recording on the chat panel. Recordings travel as 16-bit little-endian mono PCM at
/// frequency Hz.
/// </summary>
public class MicroPhoneInput : MonoBehaviour
{
    private static MicroPhoneInput _instance;
    public int frequency = 8000;
    //最长录音秒数，比聊天面板的 30 秒上限多一点
    public int maxRecordTime = 31;
    private AudioClip recordClip;

    public static MicroPhoneInput GetSingleton()
    {
        return _instance;
    }

    private void Awake()
    {
        _instance = this;
    }

    public void StartRecord()
    {
        recordClip = Microphone.Start(null, false, maxRecordTime, frequency);
    }

    /// <summary>
    /// Returns the samples recorded since StartRecord, or null when nothing was recorded.
    /// </summary>
    public byte[] StopRecord()
    {
        int length = Microphone.GetPosition(null);
        Microphone.End(null);
        AudioClip clip = recordClip;
        recordClip = null;
        if (clip == null || length <= 0)
        {
            return null;
        }
        float[] samples = new float[length];
        clip.GetData(samples, 0);
        byte[] bytes = new byte[length * 2];
        for (int i = 0; i < length; i++)
        {
            short value = (short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue);
            bytes[i * 2] = (byte)value;
            bytes[i * 2 + 1] = (byte)(value >> 8);
        }
        return bytes;
    }

    /// <summary>
    /// Turns bytes made by StopRecord back into a clip.
    /// </summary>
    public AudioClip micInputNotice(byte[] bytes)
    {
        float[] samples = new float[bytes.Length / 2];
        for (int i = 0; i < samples.Length; i++)
        {
            samples[i] = (short)(bytes[i * 2] | bytes[i * 2 + 1] << 8) / (float)short.MaxValue;
        }
        AudioClip clip = AudioClip.Create("voice", samples.Length, 1, frequency, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
