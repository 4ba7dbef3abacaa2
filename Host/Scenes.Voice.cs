using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Mumble;
using RENDABEX.i4MEETING.Voice;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Voice chat: the player's voice handle with the state shown over the avatar, and the voice
    /// template the handle creates for the local user (the voice manager with its HUD images, the
    /// voice-server client, the microphone, the VR touchpad push-to-talk and the mobile mic button).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The VR controller's touchpad press, the voice microphone's push-to-talk action.</summary>
        public static readonly MixedRealityInputAction TouchpadPress = new MixedRealityInputAction(4, "Touchpad Press", AxisType.Digital);

        static partial void AddToPlayerVoice(GameObject player)
        {
            GameObject reference = Child(player.transform, "VoiceReference");
            reference.transform.localPosition = new Vector3(0f, 2.1f, 0f);
            var group = reference.AddComponent<ToggleGroup>();
            Toggle canTalk = VoiceToggle(reference.transform, "CanTalk", group);
            Toggle canNotTalk = VoiceToggle(reference.transform, "CanNotTalk", group);
            Toggle isTalking = VoiceToggle(reference.transform, "IsTalking", group);

            player.AddComponent<RENDABEXPlayerVoiceHandle>()
                .Set("VoicePrefab", VoiceTemplate())
                .Set("VoiceRefImage", reference)
                .Set("ToggleCanTalk", canTalk)
                .Set("ToggleCanNotTalk", canNotTalk)
                .Set("ToggleIsTalking", isTalking);
        }

        private static Toggle VoiceToggle(Transform parent, string name, ToggleGroup group)
        {
            GameObject go = Child(parent, name);
            var toggle = go.AddComponent<Toggle>();
            toggle.graphic = go.AddComponent<Image>();
            toggle.group = group;
            return toggle;
        }

        /// <summary>The voice template: tagged so that the audio panel finds its manager.</summary>
        private static GameObject VoiceTemplate()
        {
            GameObject voice = EngineLoop.NewPrefab("Voice");
            voice.tag = "RENDABEXVoiceManager";
            voice.AddComponent<Canvas>();
            GameObject hud = Child(voice.transform, "VoiceHud");
            Image off = Child(hud.transform, "VoiceOff").AddComponent<Image>();
            Image talking = Child(hud.transform, "VoiceIsTalking").AddComponent<Image>();
            talking.enabled = false;
            Image level = Child(hud.transform, "VoiceLevel").AddComponent<Image>();
            level.type = Image.Type.Filled;
            GameObject debug = Child(voice.transform, "MumbleDebug");
            Text debugText = debug.AddComponent<Text>();

            GameObject speaker = EngineLoop.NewPrefab("MumbleAudioPlayer");
            speaker.AddComponent<AudioSource>();
            speaker.AddComponent<MumbleAudioPlayer>();
            GameObject incomingLevel = EngineLoop.NewPrefab("IncomingVoiceLevel");
            incomingLevel.AddComponent<Canvas>();
            incomingLevel.AddComponent<Image>();

            var mic = voice.AddComponent<MumbleMicrophone>();
            mic.VoiceSendingType = MumbleMicrophone.MicType.PushToTalk;
            voice.AddComponent<RENDABEXMumbleVRController>()
                .Set("touchPadAction", TouchpadPress);
            var user = voice.AddComponent<MumbleUser>();
            user.HostName = "localhost";
            user.MyMumbleMic = mic;
            user.MyMumbleAudioPlayerPrefab = speaker;
            user.RENDABEXDebugIncommingVoiceLevelPrefab = incomingLevel;
            user.Set("MumbleUserOutputText", debugText);

            voice.AddComponent<RENDABEXVoiceManager>()
                .Set("VoiceOff", off)
                .Set("VoiceIsTalking", talking)
                .Set("VoiceLevel", level)
                .Set("VoiceParent", hud)
                .Set("DebugTextObject", debug);

            GameObject micButton = Child(voice.transform, "MicButton");
            Canvas micCanvas = micButton.AddComponent<Canvas>();
            micButton.AddComponent<Image>();
            micButton.AddComponent<RENDABEXTouchVoiceButtonManager>()
                .Set("micCanvas", micCanvas)
                .Set("micOn", Child(micButton.transform, "MicOn"))
                .Set("micOff", Child(micButton.transform, "MicOff"));
            return voice;
        }
    }
}
