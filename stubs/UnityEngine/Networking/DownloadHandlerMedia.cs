// Stand-in for the game engine's texture and audio downloads: the texture is read from the
// received image bytes (Texture2D.LoadImage); the audio clip is named after the address and holds
// no samples, since nothing is heard here.
namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D content;

        public Texture2D texture
        {
            get
            {
                if (content == null && isDone)
                {
                    content = new Texture2D(2, 2);
                    content.LoadImage(data);
                }
                return content;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string url;
        private AudioClip clip;

        /// <summary>
        /// The audio type is ignored in this stub, while Unity uses it to choose how the received
        /// bytes are decoded into a clip.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            this.url = url;
        }

        public bool streamAudio { get; set; }

        public AudioClip audioClip
        {
            get
            {
                if (clip == null && isDone)
                {
                    clip = AudioClip.Create(System.IO.Path.GetFileName(url ?? ""), 0, 1, 44100, streamAudio);
                }
                return clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
    }
}
