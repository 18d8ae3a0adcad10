// Engine stand-in: UnityEngine's AudioClip (real sample buffers), AudioSource (plays over game time), Microphone (records
// silence), Animator/Animation/RuntimeAnimatorController (state; a clip's end event as the host declares it); no Unity code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float[] data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        internal AudioClip() : this(44100, 1, 44100) { }
        AudioClip(int samples, int channels, int frequency)
        {
            this.samples = samples; this.channels = channels; this.frequency = frequency;
            data = new float[samples * channels];
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(lengthSamples, channels, frequency) { name = name };
        public bool GetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
        public bool SetData(float[] buffer, int offsetSamples)
        {
            Array.Copy(buffer, 0, data, offsetSamples * channels, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        float startedAt = -1;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying => startedAt >= 0 && clip != null && isActiveAndEnabled && (loop || Time.time - startedAt < clip.length);
        public void Play() => startedAt = clip != null ? Time.time : -1;
        public void Stop() => startedAt = -1;
    }

    public static class Microphone
    {
        static readonly Dictionary<string, (AudioClip clip, float start, bool loop)> recording = new Dictionary<string, (AudioClip, float, bool)>();
        static string Key(string d) => d ?? "";
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            AudioClip c = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            recording[Key(deviceName)] = (c, Time.time, loop);
            return c;
        }
        public static void End(string deviceName) => recording.Remove(Key(deviceName));
        internal static void Reset() => recording.Clear();
        public static int GetPosition(string deviceName)
        {
            if (!recording.TryGetValue(Key(deviceName), out var r)) return 0;
            int pos = (int)((Time.time - r.start) * r.clip.frequency);
            return r.loop ? pos % r.clip.samples : Math.Min(pos, r.clip.samples);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        internal RuntimeAnimatorController() { }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        float played;
        public RuntimeAnimatorController runtimeAnimatorController { get => controller; set { controller = value; played = 0; } }
        public bool applyRootMotion { get; set; }

        // Plays while enabled; a clip with an end event (Player.AnimationEvents) sends it once to the object's scripts.
        void Update()
        {
            if (controller == null || !Player.AnimationEvents.TryGetValue(controller.name, out var e) || played >= e.length) return;
            if ((played += Time.deltaTime) < e.length) return;
            foreach (Component c in gameObject.components.ToArray()) if (c is MonoBehaviour b) Engine.Send(b, e.function);
        }
    }

    public class Animation : Behaviour
    {
        public bool Play() => true;
    }
}
