// Stand-in for the Mumble voice client library (the maker's fork of a Mumble client for the engine).
// There is no voice server here and nothing is sent or heard: the client keeps the state the
// project reads and sets. Connect records the user name and, on the next frame, either
// "connects" (state only: ConnectionSetupFinished, then OnConnected) or, when the stand-in switch
// ConnectionFails is on, raises OnConnectionError, as an unreachable server would. JoinChannel
// moves the local user into a channel (created if new). The users the server would report are
// handed in by the host or a test through UserJoined/UserLeft; the client then creates and removes
// their speakers through the project's callbacks, as the SpeakerCreationMode says. No packets
// travel, so the packet counters stay 0 and UDP is not in use.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Mumble
{
    public enum SpeakerCreationMode
    {
        /// <summary>A speaker for every user on the server.</summary>
        ALL,

        /// <summary>A speaker for the users in the local user's channel.</summary>
        IN_ROOM
    }

    /// <summary>Debug settings of the client.</summary>
    [Serializable]
    public class DebugValues
    {
        /// <summary>Adds a random number to the user name (set in the inspector).</summary>
        public bool UseRandomUsername;
    }

    public class MumbleClient
    {
        public delegate MumbleAudioPlayer AudioPlayerCreatorMethod(string username, uint session);

        public delegate void AudioPlayerRemoverMethod(uint session, MumbleAudioPlayer audioPlayer);

        /// <summary>A user of the voice server other than the local one.</summary>
        public class RemoteUser
        {
            public uint Session { get; internal set; }
            public string Name { get; internal set; }
            public string Channel { get; internal set; }
            public float Volume { get; internal set; }
            public MumbleAudioPlayer AudioPlayer { get; internal set; }
        }

        internal const int SampleRate = 48000;
        private const string ClientVersion = "1.3.0";

        private readonly AudioPlayerCreatorMethod audioPlayerCreator;
        private readonly AudioPlayerRemoverMethod audioPlayerRemover;
        private readonly Delegate userStateChanged;
        private readonly SpeakerCreationMode speakerCreationMode;
        private readonly Dictionary<uint, RemoteUser> users = new Dictionary<uint, RemoteUser>();
        private readonly List<string> channels = new List<string>();
        private MumbleMicrophone microphone;
        private bool closed;

        /// <summary>
        /// Makes a client for the server at host:port (it does not connect yet). userStateChanged is
        /// the project's method (session, delta state, full state) with the protocol's UserState
        /// type, which lives in the project, hence its plain Delegate type.
        /// </summary>
        public MumbleClient(string hostName, int port, AudioPlayerCreatorMethod createMumbleAudioPlayer, AudioPlayerRemoverMethod removeMumbleAudioPlayer,
            Delegate userStateChanged, bool connectAsync = true, SpeakerCreationMode speakerCreationMode = SpeakerCreationMode.ALL,
            DebugValues debuggingVariables = null, int encoderFramesPerPacket = 0)
        {
            HostName = hostName;
            Port = port;
            audioPlayerCreator = createMumbleAudioPlayer;
            audioPlayerRemover = removeMumbleAudioPlayer;
            this.userStateChanged = userStateChanged;
            this.speakerCreationMode = speakerCreationMode;
            DebuggingVariables = debuggingVariables;
            EncoderFramesPerPacket = encoderFramesPerPacket;
            ReadyToConnect = true;
            Active = this;
        }

        /// <summary>Stand-in: when on, Connect fails as with an unreachable voice server.</summary>
        public static bool ConnectionFails { get; set; }

        /// <summary>Stand-in: the last client made that is not closed (for the host or a test).</summary>
        public static MumbleClient Active { get; private set; }

        public event Action OnConnected;
        public event Action OnConnectionError;

        public string HostName { get; }
        public int Port { get; }
        public DebugValues DebuggingVariables { get; }
        public int EncoderFramesPerPacket { get; }
        public string Username { get; private set; }
        public bool ReadyToConnect { get; private set; }
        public bool ConnectionSetupFinished { get; private set; }
        public string CurrentChannel { get; private set; }
        public IReadOnlyList<string> Channels => channels;
        public IReadOnlyCollection<RemoteUser> Users => users.Values;

        public int EncoderSampleRate => SampleRate;
        public int OutputSampleRate => SampleRate;

        /// <summary>The volume of the local user's voice.</summary>
        public float volume { get; set; } = 1f;

        /// <summary>The volume given to the speakers of users who join.</summary>
        public float playerVolume { get; set; } = 1f;

        public bool UseDebugSoundSource { get; set; }

        public long NumUDPPacketsSent { get; private set; }
        public long NumUDPPacketsReceieved { get; private set; }
        public long NumUDPPacketsLost { get; private set; }

        public void Connect(string username, string password)
        {
            if (closed)
                return;
            Username = username;
            bool fails = ConnectionFails;
            EngineLoop.Post(() =>
            {
                if (closed)
                    return;
                if (fails)
                {
                    Debug.LogError("Mumble: cannot connect to " + HostName + ":" + Port);
                    OnConnectionError?.Invoke();
                    return;
                }
                ConnectionSetupFinished = true;
                OnConnected?.Invoke();
            });
        }

        public void AddMumbleMic(MumbleMicrophone mic)
        {
            microphone = mic;
            mic.Initialize(this);
        }

        /// <summary>Moves the local user into the channel (created when the server has none of that name).</summary>
        public void JoinChannel(string channelName)
        {
            if (!channels.Contains(channelName))
                channels.Add(channelName);
            CurrentChannel = channelName;
            foreach (RemoteUser user in new List<RemoteUser>(users.Values))
                UpdateSpeaker(user);
        }

        /// <summary>Gives every user's speaker this volume.</summary>
        public void setAllUserVolume(float newVolume)
        {
            foreach (RemoteUser user in users.Values)
            {
                user.Volume = newVolume;
                if (user.AudioPlayer != null)
                    user.AudioPlayer.Volume = newVolume;
            }
        }

        public string getVersionInfomations()
            => "Client " + ClientVersion + ", server " + HostName + ":" + Port + (ConnectionSetupFinished ? " (connected)" : " (not connected)");

        public long GetLostPackages() => NumUDPPacketsLost;

        /// <summary>The number of voices being decoded: one per speaker.</summary>
        public int GetDecodeCount()
        {
            int count = 0;
            foreach (RemoteUser user in users.Values)
                if (user.AudioPlayer != null)
                    count++;
            return count;
        }

        public bool usingUDP() => false;

        /// <summary>Disconnects; the client cannot connect again.</summary>
        public void Close()
        {
            if (closed)
                return;
            closed = true;
            ReadyToConnect = false;
            ConnectionSetupFinished = false;
            microphone?.StopSendingAudio();
            users.Clear();
            if (Active == this)
                Active = null;
        }

        /// <summary>
        /// Stand-in: the server reports a user (new, or moved to another channel). The project's
        /// state callback runs, and the user's speaker is created or removed.
        /// </summary>
        public void UserJoined(uint session, string name, string channel)
        {
            if (!ConnectionSetupFinished)
                throw new InvalidOperationException("The Mumble client is not connected");
            if (!users.TryGetValue(session, out RemoteUser user))
                users[session] = user = new RemoteUser { Session = session, Volume = playerVolume };
            user.Name = name;
            user.Channel = channel;
            if (channel != null && !channels.Contains(channel))
                channels.Add(channel);
            RaiseUserStateChanged(user);
            UpdateSpeaker(user);
        }

        /// <summary>Stand-in: the server reports that a user left; the user's speaker is removed.</summary>
        public void UserLeft(uint session)
        {
            if (!users.TryGetValue(session, out RemoteUser user))
                return;
            users.Remove(session);
            RemoveSpeaker(user);
        }

        private void UpdateSpeaker(RemoteUser user)
        {
            bool wanted = speakerCreationMode == SpeakerCreationMode.ALL || (CurrentChannel != null && user.Channel == CurrentChannel);
            if (wanted && user.AudioPlayer == null && audioPlayerCreator != null)
            {
                user.AudioPlayer = audioPlayerCreator(user.Name, user.Session);
                if (user.AudioPlayer != null)
                    user.AudioPlayer.Initialize(user.Session, user.Name, user.Volume);
            }
            else if (!wanted)
                RemoveSpeaker(user);
        }

        private void RemoveSpeaker(RemoteUser user)
        {
            if (user.AudioPlayer == null)
                return;
            MumbleAudioPlayer player = user.AudioPlayer;
            user.AudioPlayer = null;
            audioPlayerRemover?.Invoke(user.Session, player);
        }

        private void RaiseUserStateChanged(RemoteUser user)
        {
            if (userStateChanged == null)
                return;
            ParameterInfo[] parameters = userStateChanged.Method.GetParameters();
            object state = parameters.Length == 3 ? NewUserState(parameters[2].ParameterType, user) : null;
            userStateChanged.DynamicInvoke(user.Session, state, state);
        }

        /// <summary>The protocol's user state (the project's type) with the user's session and name.</summary>
        private static object NewUserState(Type stateType, RemoteUser user)
        {
            object state = Activator.CreateInstance(stateType);
            stateType.GetProperty("Session")?.SetValue(state, user.Session);
            stateType.GetProperty("Name")?.SetValue(state, user.Name);
            return state;
        }
    }
}
