using ak.Player;
using Mirror;
using Mumble;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Player.Common;
using RENDABEX.i4MEETING.PlatformHelper;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// In a meeting: the player's gestures, its name tag with the name input, and the bullets it
    /// shoots; the meeting's main-thread queue and, in a development build, the voice and mouse
    /// development aids; the volume rows of the mixer groups in the options menu's audio panel.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The program's audio mixer with the groups Master, Mumble and Annotations.</summary>
        public static readonly AudioMixer Mixer = new AudioMixer { name = "MainMixer" };

        #region Player

        static partial void AddToPlayerExtras(GameObject player)
        {
            // The gestures: PlayerAnimation brings its network animator, which drives the animator.
            player.AddComponent<PlayerAnimation>();
            player.GetComponent<NetworkAnimator>().animator = player.AddComponent<Animator>();

            // The name tag over the avatar, turned to the camera, and the input that sets it.
            GameObject tag = Child(player.transform, "NameTag");
            tag.transform.localPosition = new Vector3(0f, 2.4f, 0f);
            tag.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            tag.AddComponent<RENDABEXLookAtCamera>();
            Text tagText = Child(tag.transform, "NameTagText").AddComponent<Text>();
            GameObject inputPanel = Child(player.transform, "NameInputPanel");
            inputPanel.AddComponent<Canvas>();
            inputPanel.SetActive(false);
            var nameInput = Child(inputPanel.transform, "NameInput").AddComponent<InputField>();
            nameInput.textComponent = Child(nameInput.transform, "Text").AddComponent<Text>();
            var gui = player.AddComponent<PlayerGui>()
                .Set("nameTagtext", tagText)
                .Set("nameInputtext", nameInput.textComponent)
                .Set("inputPanel", inputPanel);
            Button(inputPanel.transform, "NameButton", "OK").onClick.AddListener(gui.NameButtonFunction);

            player.AddComponent<RENDABEXBulletSpawner>().Set("bullet", AddBulletTemplate());
        }

        /// <summary>The bullet: a networked body the server spawns for everyone, known to the network manager.</summary>
        private static GameObject AddBulletTemplate()
        {
            GameObject bullet = EngineLoop.NewPrefab("Bullet");
            bullet.AddComponent<NetworkIdentity>();
            bullet.AddComponent<Rigidbody>();
            bullet.AddComponent<SphereCollider>();
            bullet.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Bullet" };
            bullet.AddComponent<RENDABEXBulletSpwan>();
            NetworkManagerObject.GetComponent<RENDABEXNetworkManager>().spawnPrefabs.Add(bullet);
            return bullet;
        }

        #endregion

        #region Meeting

        static partial void AddToMeeting(GameObject ui)
        {
            Child(ui.transform, "EventProcessor").AddComponent<EventProcessor>();
            if (RENDABEXPlatformHelper.IsDevelopmentBuild)
            {
                DevelopmentAids(ui.transform);
            }
        }

        /// <summary>
        /// A development build's aids: the web client's voice connection, the voice client example
        /// with its own microphone (its bitrate on the keys 1 and 2), and the mouse coordinate.
        /// </summary>
        private static void DevelopmentAids(Transform parent)
        {
            GameObject go = Inactive("DevelopmentAids", parent);
            go.AddComponent<ConnectTest>();
            go.AddComponent<RENDABEXShowMouseCoodrinate>();
            GameObject speaker = EngineLoop.NewPrefab("MumbleTesterAudioPlayer");
            speaker.AddComponent<AudioSource>();
            speaker.AddComponent<MumbleAudioPlayer>();
            var tester = go.AddComponent<MumbleTester>();
            tester.MyMumbleMic = go.AddComponent<MumbleMicrophone>();
            tester.MyMumbleAudioPlayerPrefab = speaker;
            tester.MyMumbleAudioPlayerPositionedPrefab = speaker;
            tester.DebuggingVariables = new DebugValues();
            go.SetActive(true);
        }

        #endregion

        #region Options menu

        /// <summary>A volume row per mixer group under the audio panel's own rows.</summary>
        static partial void AddToOptionsAudio(GameObject panel)
        {
            GameObject row = EngineLoop.NewPrefab("VolumeRow");
            row.AddComponent<RENDABEXVolumeSetterObj>()
                .Set("groupLabel", Text(row.transform, "Group"))
                .Set("volumeSlider", Slider(row.transform, "VolumeSlider", 0.0001f, 1f, 1f));
            GameObject volumes = Child(panel.transform, "Volumes");
            volumes.AddComponent<RENDABEXAudioMixer>()
                .Set("audioMixer", Mixer)
                .Set("volumeSetter", row)
                .Set("volume", volumes);
        }

        #endregion
    }
}
