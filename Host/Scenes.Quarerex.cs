using System.Collections.Generic;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Common;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.UI.Lobby;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// The Quarerex edition's objects: the player's
    /// extras (its collider for the zones, free flight and chat, the chat bubbles), the lobby's
    /// set-up with its intro video, the meeting's world manager and the world with its zones, and
    /// the edition's trims of the options menu, the HUD and the tutorial panel.
    /// </summary>
    public static partial class Scenes
    {
        static partial void AddToPlayer(GameObject player)
        {
            player.AddComponent<SpawnQuarerexPlayerStuff>().Set("ObjectToSpawnOnQuarerex", QuarerexPlayerStuff());
        }

        /// <summary>
        /// What the Quarerex edition adds to a player: the collider the zones look for (with its
        /// own body, so that the zones' triggers see it also while flying, when the character
        /// controller is off), the companion that flies, skins the avatars and opens the chat
        /// dialog, and the bubbles over the user's own avatar and over the others'.
        /// </summary>
        private static GameObject QuarerexPlayerStuff()
        {
            GameObject stuff = EngineLoop.NewPrefab("QuarerexPlayerStuff");
            stuff.AddComponent<CapsuleCollider>();
            stuff.AddComponent<Rigidbody>();
            stuff.AddComponent<QuarerexCollider>();

            GameObject chatInput = EngineLoop.NewPrefab("QuarerexChatInput");
            chatInput.AddComponent<Canvas>();
            chatInput.AddComponent<QuarerexChatInputManager>().Set("ChatInputField", Input(chatInput.transform, "ChatInputField"));

            GameObject special = EngineLoop.NewPrefab("SpecialBlond");
            Child(special.transform, "Mesh").AddComponent<SkinnedMeshRenderer>();
            stuff.AddComponent<QuarerexRENDABEXPlayerManager>()
                .Set("ChatInputPrefab", chatInput)
                .Set("SpecialBlondPrefab", special)
                .Set("MoerphMaterial", new Material(Shader.Find("Standard")) { name = "Moerph" })
                .Set("PyrillMaterial", new Material(Shader.Find("Standard")) { name = "Pyrill" });

            GameObject self = Child(stuff.transform, "SelfChatBubble");
            self.AddComponent<Canvas>();
            GameObject selfBackground = Child(self.transform, "Background");
            selfBackground.AddComponent<Image>();
            selfBackground.SetActive(false);
            self.AddComponent<QuarerexSelfChatBubble>()
                .Set("selfBackgroundGameObject", selfBackground)
                .Set("selfTextMeshPro", Text(self.transform, "Text"));

            GameObject others = Child(stuff.transform, "ChatBubble");
            others.AddComponent<Canvas>();
            var background = Child(others.transform, "Background").AddComponent<SpriteRenderer>();
            background.gameObject.SetActive(false);
            others.AddComponent<QuarerexChatManager>()
                .Set("backgroundSpriteRenderer", background)
                .Set("textMeshPro", Text(others.transform, "Text"));
            return stuff;
        }

        /// <summary>
        /// The Quarerex lobby: its own avatar pictures, the intro video on the login page, the
        /// meeting ID field it fills itself (hidden), and the sign-in boxes shown only to the
        /// special avatar.
        /// </summary>
        static partial void AddToLobbyQuarerex(GameObject canvas, LobbyMenuManager menu, RENDABEXLoginPanel panel)
        {
            GameObject loginLogout = Child(panel.transform, "LoginLogout");
            // The edition's lobby holds them hidden; its manager shows them to the special avatar.
            loginLogout.SetActive(!RENDABEXPlatformHelper.IsQuarerex);
            panel.transform.Find("LoginWithCredentials").SetParent(loginLogout.transform, false);
            panel.transform.Find("LogoutWithCredentials").SetParent(loginLogout.transform, false);
            TMP_InputField meetingID = panel.transform.Find("MeetingIDInput").GetComponent<TMP_InputField>();
            var radialInput = canvas.transform.Find("EventSystem").gameObject.AddComponent<RENDABEXRadialMenuInputManager>();

            GameObject go = Inactive("QuarerexLobbyManager", canvas.transform);
            go.tag = "QuarerexLobbyManager";
            go.AddComponent<QuarerexLobbyManager>()
                .Set("RENDABEXLoginPanel", panel)
                .Set("MeetingIdInput", meetingID)
                .Set("RENDABEXAvatarSprites", panel.GetComponent<RENDABEXAvatarSprites>())
                .Set("LoginPageRootObject", panel.gameObject)
                .Set("LobbyMenuManager", menu)
                .Set("QuarerexVideoPlayer", IntroVideo())
                .Set("ObjectsToHide", new List<GameObject> { meetingID.gameObject })
                .Set("AvatarSprites", new List<Sprite>
                {
                    new Sprite { name = "QuarerexAvatar0" }, new Sprite { name = "QuarerexAvatar1" },
                    new Sprite { name = "QuarerexAvatar2" }, new Sprite { name = "QuarerexAvatar3" }
                })
                .Set("RENDABEXRadialMenuInputManager", radialInput)
                .Set("LoginLogout", loginLogout);
            go.SetActive(true);
        }

        /// <summary>The intro video: a play sign over the (hidden) picture the video plays into.</summary>
        private static GameObject IntroVideo()
        {
            GameObject video = EngineLoop.NewPrefab("QuarerexIntroVideo");
            var image = Child(video.transform, "VideoImage").AddComponent<RawImage>();
            image.enabled = false;
            var player = Child(video.transform, "Video").AddComponent<VideoPlayer>();
            player.playOnAwake = false;
            player.source = VideoSource.Url;
            player.url = "QuarerexIntro.mp4";
            video.AddComponent<QuarerexVideoPlayer>()
                .Set("rawImage", image)
                .Set("PlayVideo", Child(video.transform, "PlayVideo"));
            return video;
        }

        /// <summary>
        /// The Quarerex world's manager: the world template spawned once the models are loaded,
        /// the focus panel, and the meeting's standard light it turns off. The world needs the
        /// scene's main camera.
        /// </summary>
        static partial void AddToMeetingQuarerex(GameObject ui)
        {
            if (Camera.main == null)
            {
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            }

            GameObject focusLost = EngineLoop.NewPrefab("QuarerexFocusLost");
            focusLost.AddComponent<Canvas>();
            Text(focusLost.transform, "Message", "Click to play");

            GameObject go = Inactive("QuarerexGameManager");
            go.AddComponent<QuarerexGameManager>()
                .Set("FocusLostPrefab", focusLost)
                .Set("QuarerexCanvasPrefab", EngineLoop.NewPrefab("QuarerexCanvas"))
                .Set("QuarerexPrefab", QuarerexWorld())
                .Set("StandardLight", GameObject.FindGameObjectWithTag("DirectionalLight"));
            go.SetActive(true);
        }

        /// <summary>
        /// The world the manager spawns: its ground (top at y = 0, still there once the manager has
        /// hidden the meeting's floor), invisible zones (cubes that the zones turn into convex
        /// mesh triggers) for free flight, lunar and normal gravity, a teleport with its beam
        /// animation and the cover shown while it counts down, taking the player to the second
        /// visit point, and an ambience zone whose clip is named after it (fetched from this
        /// machine).
        /// </summary>
        private static GameObject QuarerexWorld()
        {
            GameObject world = EngineLoop.NewPrefab("QuarerexWorld");
            var ground = Child(world.transform, "Ground").AddComponent<BoxCollider>();
            ground.size = new Vector3(200f, 0.1f, 200f);
            ground.center = new Vector3(0f, -0.05f, 0f);
            GameObject Zone<T>(string name, Vector3 position, Vector3 size) where T : Component
            {
                GameObject zone = GameObject.CreatePrimitive(PrimitiveType.Cube);
                zone.name = name;
                zone.transform.SetParent(world.transform, false);
                zone.transform.localPosition = position;
                zone.transform.localScale = size;
                zone.AddComponent<T>();
                return zone;
            }
            Zone<QuarerexFlyTrigger>("FlyZone", new Vector3(0f, 5f, 60f), new Vector3(20f, 10f, 20f));
            Zone<QuarerexLunarLandscapeTrigger>("LunarLandscape", new Vector3(40f, 5f, 60f), new Vector3(40f, 10f, 20f));
            Zone<QuarerexNormalWalkTrigger>("NormalWalk", new Vector3(-40f, 5f, 60f), new Vector3(40f, 10f, 20f));

            GameObject cover = Child(world.transform, "TeleportCover");
            cover.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            Child(cover.transform, "Black").AddComponent<Image>().color = Color.black;
            GameObject teleport = Zone<QuarerexTeleport>("Teleport", new Vector3(0f, 1.5f, -20f), new Vector3(4f, 3f, 4f));
            var beam = Child(teleport.transform, "Beam").AddComponent<Animation>();
            beam.clip = new AnimationClip { name = "Beam" };
            teleport.GetComponent<QuarerexTeleport>()
                .Set("TeleportAnimation", beam)
                .Set("ObjectsToHide", new[] { cover })
                .Set("SpawnPointIndex", 2);

            Zone<QuarerexAudioPlayer>("Birds", new Vector3(20f, 2f, -20f), new Vector3(10f, 4f, 20f))
                .GetComponent<QuarerexAudioPlayer>().Set("BaseURL", "http://127.0.0.1/audio/");
            return world;
        }

        /// <summary>
        /// The edition's options menu (lobby and meeting): the colour swatches hidden (its avatars
        /// wear their own skins), its pictures on the model choices, and the special avatar's
        /// choice, hidden unless the lobby's link allows it.
        /// </summary>
        static partial void AddToOptionsMenuQuarerex(GameObject menu, RENDABEXTriggerCharacterEvents character)
        {
            Transform panel = menu.transform.Find("AvatarPanel");
            Transform models = panel.Find("Models");
            GameObject special = Child(panel, "SpecialAvatar");
            special.SetActive(false);
            var choice = special.AddComponent<Toggle>();
            choice.group = models.GetComponent<ToggleGroup>();
            choice.onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    character.TriggerCharacterChange(3);
                }
            });
            Child(special.transform, "Image").AddComponent<Image>().sprite = new Sprite { name = "QuarerexAvatar3" };

            var images = new List<QuarerexOptionsMenuManager.AvatarImage>();
            for (int i = 0; i < 2; i++)
            {
                images.Add(new QuarerexOptionsMenuManager.AvatarImage
                {
                    OldImage = models.Find("Model" + i + "/Image").GetComponent<Image>(),
                    NewImage = new Sprite { name = "QuarerexAvatar" + i }
                });
            }
            Child(menu.transform, "QuarerexOptionsMenuManager").AddComponent<QuarerexOptionsMenuManager>()
                .Set("ObjectsToHide", new List<GameObject> { panel.Find("Colors").gameObject })
                .Set("AvatarImages", images)
                .Set("SpecialAvatar", special);
        }

        /// <summary>The edition's HUD: "QUAREREX" in place of the meeting ID, without the meeting's tools and tool windows.</summary>
        static partial void AddToHudQuarerex(GameObject hud)
        {
            Child(hud.transform, "QuarerexPlayerUiManager").AddComponent<QuarerexPlayerUiManager>()
                .Set("MeetingIdGameObject", hud.transform.Find("MeetingID").gameObject)
                .Set("ObjectsToHide", new List<GameObject> { hud.transform.Find("Tools").gameObject, hud.transform.Find("ToolWindows").gameObject });
        }

        /// <summary>The edition's tutorial panel, without the push-to-talk key (its users talk in the chat bubbles).</summary>
        static partial void AddToHowToQuarerex(GameObject howTo)
        {
            Child(howTo.transform, "QuarerexHowToManager").AddComponent<QuarerexHowToManager>()
                .Set("ObjectsToHide", new List<GameObject> { howTo.transform.Find("Speak").gameObject });
        }
    }
}
