// Stand-in for the game engine's UnityEngine.Video: VideoPlayer and VideoClip as plain holders of
// what is set (source, url or clip, target texture, play state, time). Prepare completes in the
// frame after next (the events run on the main thread as in the engine); no frame is decoded, and
// no time passes in the video by itself. A clip's length and size, or for a url the stand-in
// setters on the player, give what the engine would read from the file.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }

    public class VideoClip : Object
    {
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private readonly Dictionary<ushort, AudioSource> targetAudio = new Dictionary<ushort, AudioSource>();
        private double timeValue;
        private double urlLength;
        private uint urlWidth, urlHeight;

        public event EventHandler prepareCompleted;
        public event EventHandler seekCompleted;

        [field: SerializeField] public VideoSource source { get; set; }
        [field: SerializeField] public string url { get; set; }
        [field: SerializeField] public VideoClip clip { get; set; }
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public bool isLooping { get; set; }
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }

        /// <summary>Stand-in setter: what the engine would read from the url's file (length in seconds, size in pixels).</summary>
        public void SetUrlMedia(double lengthSeconds, uint width, uint height)
        {
            urlLength = lengthSeconds;
            urlWidth = width;
            urlHeight = height;
        }

        private bool FromClip => source == VideoSource.VideoClip && clip != null;
        public double length => FromClip ? clip.length : urlLength;
        public uint width => FromClip ? clip.width : urlWidth;
        public uint height => FromClip ? clip.height : urlHeight;

        /// <summary>Setting the time seeks; seekCompleted follows on the next frame.</summary>
        public double time
        {
            get => timeValue;
            set
            {
                timeValue = value;
                EngineLoop.Post(() => seekCompleted?.Invoke(this));
            }
        }

        private bool HasMedia => source == VideoSource.Url ? !string.IsNullOrEmpty(url) : clip != null;

        public void Prepare()
        {
            if (isPrepared)
                return;
            // Not before the next frame's Start calls, as a file or download is never ready sooner.
            EngineLoop.Post(() => EngineLoop.Post(() =>
            {
                if (isPrepared || !HasMedia)
                    return;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }));
        }

        public void Play()
        {
            if (!HasMedia)
                return;
            isPlaying = true;
            isPaused = false;
            if (!isPrepared)
                Prepare();
        }

        public void Pause()
        {
            if (!HasMedia)
                return;
            isPlaying = false;
            isPaused = true;
        }

        public void Stop()
        {
            isPlaying = false;
            isPaused = false;
            isPrepared = false;
            timeValue = 0;
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => targetAudio[trackIndex] = source;

        /// <summary>The source set for the track, else the AudioSource on the player's object (the usual set-up).</summary>
        public AudioSource GetTargetAudioSource(ushort trackIndex)
            => targetAudio.TryGetValue(trackIndex, out AudioSource s) ? s : GetComponent<AudioSource>();

        /// <summary>Nothing is heard; the volume is not kept.</summary>
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
    }
}
