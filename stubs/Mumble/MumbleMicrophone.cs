// Stand-in for the Mumble voice client library: the microphone that sends the local user's voice.
// Nothing is recorded or sent: it keeps the device chosen (an index into the engine's microphone
// list), whether it is sending (talking), the sample rate and bitrate. The input level and a lost
// device are device state, set by the host or a test (MicLevel, DisconnectDevice).
using System;
using UnityEngine;

namespace Mumble
{
    public delegate void PositionalDataWriter(ref byte[] posData, ref int posDataLength);

    public class MumbleMicrophone : MonoBehaviour
    {
        public enum MicType
        {
            /// <summary>Sends from the moment the microphone is added to the client.</summary>
            AlwaysSend,

            /// <summary>Sends only between StartSendingAudio and StopSendingAudio.</summary>
            PushToTalk
        }

        /// <summary>The project's microphones are push-to-talk (set in the inspector).</summary>
        public MicType VoiceSendingType = MicType.PushToTalk;

        /// <summary>The index of the device in the engine's microphone list.</summary>
        public int MicNumberToUse;

        [NonSerialized]
        public MumbleClient _mumbleClient;

        private int bitrate = 32000;
        private PositionalDataWriter positionalDataWriter;

        public event Action OnMicDisconnect;

        /// <summary>The sample rate the microphone records at.</summary>
        public int spiecalMicSampleRate { get; private set; }

        /// <summary>Stand-in: the input level from 0 to 1 (device state).</summary>
        public float MicLevel { get; set; }

        /// <summary>Stand-in: whether the voice is being sent (the user talks).</summary>
        public bool IsSendingAudio { get; private set; }

        internal void Initialize(MumbleClient client)
        {
            _mumbleClient = client;
            spiecalMicSampleRate = client.EncoderSampleRate;
            if (VoiceSendingType == MicType.AlwaysSend)
                StartSendingAudio(client.EncoderSampleRate);
        }

        public bool HasMic() => MicNumberToUse >= 0 && MicNumberToUse < Devices().Length;

        /// <summary>The name of the device in use, or null when there is none.</summary>
        public string GetCurrentMicName() => HasMic() ? Devices()[MicNumberToUse] : null;

        public void StartSendingAudio() => StartSendingAudio(_mumbleClient != null ? _mumbleClient.EncoderSampleRate : MumbleClient.SampleRate);

        public void StartSendingAudio(int sampleRate)
        {
            if (!HasMic())
            {
                Debug.LogError("Mumble: no microphone number " + MicNumberToUse);
                return;
            }
            spiecalMicSampleRate = sampleRate;
            IsSendingAudio = true;
        }

        public void StopSendingAudio() => IsSendingAudio = false;

        public int GetBitrate() => bitrate;

        public void SetBitrate(int newBitrate) => bitrate = newBitrate;

        /// <summary>Keeps the function that would add the position to each voice packet (none is sent).</summary>
        public void SetPositionalDataFunction(PositionalDataWriter writer) => positionalDataWriter = writer;

        /// <summary>Stand-in: the device goes away; sending stops and OnMicDisconnect is raised.</summary>
        public void DisconnectDevice()
        {
            IsSendingAudio = false;
            OnMicDisconnect?.Invoke();
        }

        private static string[] Devices() => Microphone.devices ?? Array.Empty<string>();
    }
}
