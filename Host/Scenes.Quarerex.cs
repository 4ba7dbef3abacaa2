using System.Collections.Generic;
using RENDABEX.i4MEETING.Network.Player;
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
    /// set-up with its intro video, and the meeting's world manager.
    /// </summary>
    public static partial class Scenes
    {
        static partial void AddToPlayer(GameObject player)
        {
            player.AddComponent<SpawnQuarerexPlayerStuff>().Set("ObjectToSpawnOnQuarerex", QuarerexPlayerStuff());
        }

        /// <summary>
        /// What the Quarerex edition adds to a player: the collider the zones look for, the
        /// companion that flies, skins the avatars and opens the chat dialog, and the bubbles over
        /// the user's own avatar and over the others'.
        /// </summary>
        private static GameObject QuarerexPlayerStuff()
        {
            GameObject stuff = EngineLoop.NewPrefab("QuarerexPlayerStuff");
            stuff.AddComponent<CapsuleCollider>();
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
                .Set("QuarerexPrefab", EngineLoop.NewPrefab("QuarerexWorld"))
                .Set("StandardLight", GameObject.FindGameObjectWithTag("DirectionalLight"));
            go.SetActive(true);
        }
    }
}
