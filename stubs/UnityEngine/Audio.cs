// Stand-in for the game engine's audio: AudioSource, AudioClip, AudioListener, AudioSettings and
// Microphone as plain holders of what is set (clip, volume, distances, curves, play state, sample
// data); nothing is heard and nothing is recorded. The microphone's device list is set by the host
// or a test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24
    }

    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public class AudioClip : Object
    {
        private float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;

        /// <summary>A clip of that many sample frames; its data starts silent.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0 || frequency <= 0 || lengthSamples < 0)
                throw new ArgumentException("Invalid clip format");
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        /// <summary>Copies samples (interleaved) out of the clip from the sample frame given, wrapping at the end.</summary>
        public bool GetData(float[] buffer, int offsetSamples)
        {
            if (data.Length == 0)
                return false;
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = data[(offsetSamples * channels + i) % data.Length];
            return true;
        }

        /// <summary>Copies samples (interleaved) into the clip from the sample frame given, wrapping at the end.</summary>
        public bool SetData(float[] buffer, int offsetSamples)
        {
            if (data.Length == 0)
                return false;
            for (int i = 0; i < buffer.Length; i++)
                data[(offsetSamples * channels + i) % data.Length] = buffer[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        private readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
        private bool playing;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public float dopplerLevel { get; set; } = 1f;
        [field: SerializeField] public AudioRolloffMode rolloffMode { get; set; }
        [field: SerializeField] public float maxDistance { get; set; } = 500f;

        /// <summary>The playing position in seconds, as set (no time passes in the clip by itself).</summary>
        public float time { get; set; }

        /// <summary>Playing from Play until Stop or Pause (nothing ends by itself: no time passes in the clip).</summary>
        public bool isPlaying => playing && isActiveAndEnabled;

        public void Play() => playing = true;

        public void Stop()
        {
            playing = false;
            time = 0f;
        }

        public void Pause() => playing = false;

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => curves[type] = curve;

        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => curves.TryGetValue(type, out AnimationCurve c) ? c : null;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public static class AudioSettings
    {
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
    }

    /// <summary>The recording devices as the host or a test sets them; recording gives a silent clip.</summary>
    public static class Microphone
    {
        private static readonly HashSet<string> recording = new HashSet<string>();

        /// <summary>Stand-in setter: the names of the devices present.</summary>
        public static string[] devices { get; set; } = new string[0];

        /// <summary>Stand-in setter: the sample position GetPosition reports while recording.</summary>
        public static int Position { get; set; }

        private static string Key(string deviceName) => string.IsNullOrEmpty(deviceName) ? (devices.Length > 0 ? devices[0] : "") : deviceName;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string key = Key(deviceName);
            if (Array.IndexOf(devices, key) < 0)
            {
                Debug.LogError("Microphone: no device '" + deviceName + "'");
                return null;
            }
            lock (recording)
                recording.Add(key);
            return AudioClip.Create("Microphone", Math.Max(1, lengthSec) * frequency, 1, frequency, false);
        }

        public static void End(string deviceName)
        {
            lock (recording)
                recording.Remove(Key(deviceName));
        }

        public static bool IsRecording(string deviceName)
        {
            lock (recording)
                return recording.Contains(Key(deviceName));
        }

        public static int GetPosition(string deviceName) => IsRecording(deviceName) ? Position : 0;
    }
}
