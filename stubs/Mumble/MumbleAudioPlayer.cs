// Stand-in for the Mumble voice client library: the component on a speaker object that would play
// one user's voice. Nothing is heard; it keeps whose voice it is and the volume it plays at.
using UnityEngine;

namespace Mumble
{
    public class MumbleAudioPlayer : MonoBehaviour
    {
        public uint Session { get; private set; }
        public string Username { get; private set; }
        public float Volume { get; set; } = 1f;

        internal void Initialize(uint session, string username, float volume)
        {
            Session = session;
            Username = username;
            Volume = volume;
        }
    }
}
