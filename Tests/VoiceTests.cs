using System;
using System.IO;
using System.Linq;
using Host;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using Mirror;
using Mumble;
using Newtonsoft.Json.Linq;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.VR.Base;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Voice chat in a meeting: the voice mode and the right to talk from the service, push to
    /// talk, devices and volumes, and an unreachable voice server.
    /// </summary>
    public class VoiceTests : MeetingTest
    {
        private int voiceState = -1;
        private readonly Action<int> onVoiceState;

        public VoiceTests()
        {
            Microphone.devices = new[] { "Headset", "Webcam" };
            onVoiceState = value => voiceState = value;
            RENDABEXVoiceEvents.OnVoiceModeChanged += onVoiceState;
        }

        public override void Dispose()
        {
            RENDABEXVoiceEvents.OnVoiceModeChanged -= onVoiceState;
            Microphone.devices = new string[0];
            base.Dispose();
        }

        #region Helpers

        private static string Meeting(int voiceMode, string more = "")
            => "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"voiceMode\": " + voiceMode + more + " }";

        /// <summary>
        /// Bob joins. Voice starts once the models are loaded: the loading dialog reports that 2 s
        /// after it starts when nothing loads. The host's meeting scene has no such dialog yet, so
        /// the test asks for it as the loaders do (which makes one).
        /// </summary>
        private void JoinAsBob()
        {
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer(), Server.Output);
            _ = RENDABEXProgressDialog.Instance;
        }

        private static bool VoiceReady() => EngineLoop.RunUntil(() => Voice != null && Mic._mumbleClient != null && Mic._mumbleClient.ConnectionSetupFinished, 15);

        private static int Connection => Manager.localPlayer.GetComponent<IPlayer>().PlayerConnectionID;

        /// <summary>The state shown over the local user's avatar (what every copy of it shows).</summary>
        private static bool Shown(string state) => Manager.localPlayer.transform.Find("VoiceReference/" + state).GetComponent<Toggle>().isOn;

        private static GameObject VoiceObject => GameObject.FindGameObjectWithTag("RENDABEXVoiceManager");

        private static RENDABEXVoiceManager Voice => VoiceObject?.GetComponent<RENDABEXVoiceManager>();

        private static MumbleMicrophone Mic => VoiceObject.GetComponent<MumbleUser>().MyMumbleMic;

        private static Image Hud(string name) => VoiceObject.transform.Find("VoiceHud/" + name).GetComponent<Image>();

        private static bool MicButton(string name) => VoiceObject.transform.Find("MicButton/" + name).gameObject.activeSelf;

        private static JToken OnTheService(string name) => JArray.Parse(Call("GET", "meeting/DEMO/clients")).FirstOrDefault(c => (string)c["name"] == name);

        private static void Key(bool pressed)
        {
            Rewired.ReInput.players.GetPlayer(0).SetButton("PUSH2TALK", pressed);
            EngineLoop.RunFrame();
        }

        #endregion

        [Fact]
        public void VoiceMode_FromTheService_TalkForAll_SelectedSpeakers_Off()
        {
            StartMeetingServer(Meeting((int)VoiceMode.TalkForAll));
            JoinAsBob();

            // talk for all: Bob may talk, in the meeting's channel on "voice." + the game server's host
            Assert.True(VoiceReady());
            Assert.True(EngineLoop.RunUntil(() => Shown("CanTalk"), 10));
            Assert.True(Voice.CanTalk && !Hud("VoiceOff").enabled && MicButton("MicOn") && !MicButton("MicOff"));
            Assert.Equal((int)voiceEnum.canTalk, voiceState);
            MumbleClient client = Mic._mumbleClient;
            Assert.Equal("voice.127.0.0.1", client.HostName);
            Assert.Equal("meeting_demo", client.CurrentChannel);
            Assert.Equal("Bob___" + Manager.localPlayer.GetComponent<NetworkIdentity>().netId, client.Username);

            // selected speakers only, Bob not selected: muted; his key neither talks nor unmutes him
            Call("PUT", "meeting/DEMO", "{ \"voiceMode\": 2, \"clients\": [ { \"id\": " + Connection + ", \"voiceEnabled\": false } ] }");
            Assert.True(EngineLoop.RunUntil(() => Shown("CanNotTalk") && Hud("VoiceOff").enabled, 10));
            Assert.True(!Voice.CanTalk && MicButton("MicOff") && !MicButton("MicOn"));
            Key(true);
            Assert.False(Mic.IsSendingAudio);
            Key(false);
            EngineLoop.RunFor(1f);
            Assert.True(Shown("CanNotTalk"));
            Assert.Equal((int)voiceEnum.mute, voiceState);
            Assert.False((bool)OnTheService("Bob")["voiceEnabled"]);

            // the service selects Bob
            Call("PUT", "meeting/DEMO", "{ \"clients\": [ { \"id\": " + Connection + ", \"voiceEnabled\": true } ] }");
            Assert.True(EngineLoop.RunUntil(() => Shown("CanTalk") && Voice.CanTalk, 10));

            // off: no voice client, nothing shown over the avatar
            Call("PUT", "meeting/DEMO", "{ \"voiceMode\": 0 }");
            Assert.True(EngineLoop.RunUntil(() => VoiceObject == null && !Manager.localPlayer.transform.Find("VoiceReference").gameObject.activeSelf, 10));
            Assert.True(client.ConnectionSetupFinished == false && voiceState == (int)voiceEnum.disabled);
        }

        [Fact]
        public void PushToTalk_Key_DoublePressKeepsTalking_ShownAndReportedToTheService()
        {
            StartMeetingServer(Meeting((int)VoiceMode.TalkForAll));
            JoinAsBob();
            Assert.True(VoiceReady());
            Assert.True(EngineLoop.RunUntil(() => Shown("CanTalk"), 10));

            // held: talking on the HUD, over the avatar (relayed by the server) and on the service
            Key(true);
            Assert.True(Mic.IsSendingAudio && Hud("VoiceIsTalking").enabled);
            Assert.Equal((int)voiceEnum.talking, voiceState);
            Assert.True(EngineLoop.RunUntil(() => Shown("IsTalking") && (bool?)OnTheService("Bob")?["isTalking"] == true, 10));
            Key(false);
            Assert.False(Mic.IsSendingAudio || Hud("VoiceIsTalking").enabled);
            Assert.True(EngineLoop.RunUntil(() => Shown("CanTalk") && (bool?)OnTheService("Bob")?["isTalking"] == false, 10));

            // a double press keeps talking after the release, until the next press
            Key(true);
            Key(false);
            Key(true);
            Key(false);
            EngineLoop.RunFor(0.5f);
            Assert.True(Mic.IsSendingAudio && Shown("IsTalking"));
            Key(true);
            Key(false);
            Assert.False(Mic.IsSendingAudio);
            Assert.True(EngineLoop.RunUntil(() => Shown("CanTalk") && (bool?)OnTheService("Bob")?["isTalking"] == false, 10));
        }

        [Fact]
        public void PushToTalk_VRButtonSwitchesTalking_TouchpadSendsWhileHeld()
        {
            StartMeetingServer(Meeting((int)VoiceMode.TalkForAll));
            JoinAsBob();
            Assert.True(VoiceReady());
            GameObject hand = new GameObject("RightHand");
            hand.AddComponent<RENDABEXControllerManager>().deviceType = XRNode.RightHand;
            hand.AddComponent<RENDABEXControllerActions>();
            EngineLoop.RunFrame();

            // one press of the voice button (reported as a click and a value) talks, the next stops
            RENDABEXControllerEvent.BButtonClick(XRNode.RightHand, 1f);
            RENDABEXControllerEvent.BButtonValue(XRNode.RightHand, 1f);
            Assert.True(EngineLoop.RunUntil(() => Shown("IsTalking"), 10));
            Assert.True(Mic.IsSendingAudio && Hud("VoiceIsTalking").enabled);
            RENDABEXControllerEvent.BButtonClick(XRNode.RightHand, 0f);
            EngineLoop.RunFrame();
            RENDABEXControllerEvent.BButtonClick(XRNode.RightHand, 1f);
            Assert.True(EngineLoop.RunUntil(() => Shown("CanTalk"), 10));
            Assert.False(Mic.IsSendingAudio);

            // the touchpad sends while it is held
            CoreServices.InputSystem.RaiseOnInputDown(null, Handedness.Right, Scenes.TouchpadPress);
            Assert.True(Mic.IsSendingAudio);
            CoreServices.InputSystem.RaiseOnInputUp(null, Handedness.Right, Scenes.TouchpadPress);
            Assert.False(Mic.IsSendingAudio);
        }

        [Fact]
        public void Devices_MicrophoneListAndChoice_MicAndOtherPlayersVolume()
        {
            StartMeetingServer(Meeting((int)VoiceMode.TalkForAll, ", \"voiceMode3D\": 5"));
            using ChildProcess ann = ChildProcess.Start(ChildProcess.ProgramPath("Host", "Host.dll"),
                "--url \"i4meeting://join?meetingid=DEMO&username=Ann&webservice=127.0.0.1&autologin=true\"", Path.Combine(DataRoot, "ann"));
            Assert.True(WaitFor(() => OnTheService("Ann") != null, 30), ann.Output);
            PlayerPrefs.SetString("RENDABEXAudioInputDevice", "Webcam");
            JoinAsBob();
            Assert.True(VoiceReady());

            // the devices, the last choice taken at start, a new choice sends through the new microphone
            Assert.Equal(new[] { "Headset", "Webcam" }, Voice.inputDevices);
            Assert.True(EngineLoop.RunUntil(() => Voice.inputDevice == "Webcam", 5));
            Voice.inputDevice = "Headset";
            Voice.inputDevice = "Unknown";
            EngineLoop.RunFrame();
            Assert.Equal("Headset", Voice.inputDevice);
            Assert.Single(VoiceObject.GetComponents<MumbleMicrophone>());
            Key(true);
            Assert.True(Mic.IsSendingAudio);
            Key(false);

            // the microphone's volume reaches the voice client
            Voice.micVolume = 0.3f;
            Assert.Equal(0.3f, Mic._mumbleClient.volume);

            // another user's voice sits on their avatar with the meeting's 3D blend, at the chosen volume
            GameObject annAvatar = null;
            Assert.True(EngineLoop.RunUntil(() => (annAvatar = GameObject.FindGameObjectsWithTag("Player")
                .FirstOrDefault(p => p.GetComponent<IPlayer>().PlayerName == "Ann")) != null, 10));
            Mic._mumbleClient.UserJoined(7, "Ann___" + annAvatar.GetComponent<NetworkIdentity>().netId, "meeting_demo");
            MumbleAudioPlayer speaker = annAvatar.GetComponentInChildren<MumbleAudioPlayer>();
            Assert.NotNull(speaker);
            Assert.Equal(0.5f, speaker.GetComponent<AudioSource>().spatialBlend);
            Voice.otherPlayerVolume = 0.4f;
            Assert.Equal(0.4f, speaker.Volume);
        }

        [Fact]
        public void VoiceServerUnreachable_ShowsTheDialog_VoiceOff()
        {
            MumbleClient.ConnectionFails = true;
            StartMeetingServer(Meeting((int)VoiceMode.TalkForAll));
            JoinAsBob();

            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RENDABEXOkDialog>().Any(d => d.Message.text.Contains("64738")), 15));
            Assert.True(EngineLoop.RunUntil(() => VoiceObject == null && !Manager.localPlayer.transform.Find("VoiceReference").gameObject.activeSelf, 5));
            Assert.Equal((int)voiceEnum.disabled, voiceState);
        }
    }
}
