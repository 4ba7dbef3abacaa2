using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using beldenia.XR_MediaAnnotations;
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations.UI;
using Host;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Player.Manager;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Media annotations on a model's parts: from JSON and from metadata, the panels' content
    /// (text, table, image, video, audio, document), showing and hiding and the full-screen switch.
    /// </summary>
    public class AnnotationTests : EngineTest
    {
        private readonly MediaServer media = new MediaServer();
        private readonly List<string> warnings = new List<string>();
        private GameObject model;
        private PrefabSetSCO set;

        public AnnotationTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            base.Dispose();
            media.Dispose();
        }

        private void OnLog(string message, string stack, LogType type)
        {
            if (type == LogType.Warning)
            {
                warnings.Add(message);
            }
        }

        #region Scene

        /// <summary>The meeting's camera, dialogs, cursor, user rights and annotation manager, and a model.</summary>
        private void MeetingScene()
        {
            var camera = new GameObject("Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 1.7f, -6f);
            GameObject ui = Scenes.Inactive("MeetingCanvas");
            ui.AddComponent<Canvas>();
            Scenes.AddInput(ui);
            Scenes.BuildDialogManager(ui.transform);
            Scenes.Child(ui.transform, "CursorManager").AddComponent<RENDABEXCursorManager>();
            // Set by the local player's start in a meeting (RENDABEXPlayerController).
            Scenes.Child(ui.transform, "UserRights").AddComponent<RENDABEXUserRightsManager>().isClientStarted = true;
            Scenes.AddAnnotationManager(ui.transform);
            ui.SetActive(true);
            set = Scenes.AnnotationTemplates();
            model = new GameObject("Model");
            EngineLoop.RunFrame();
        }

        /// <summary>A flat part of the model (x by z, as models lie), 1.6 m by 0.9 m.</summary>
        private GameObject Part(string name)
        {
            var part = new GameObject(name);
            part.transform.SetParent(model.transform, false);
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.8f, 0f, -0.45f), new Vector3(0.8f, 0.02f, 0.45f) } };
            part.AddComponent<MeshRenderer>();
            return part;
        }

        /// <summary>The model loader's call for a part with annotation metadata (type, content type, source, update rate, reference, properties, signal).</summary>
        private T Attach<T>(string partName, string type, string source, string reference, string properties = "", string rate = "0", string signal = "", string[] references = null) where T : BaseComponent
        {
            var p = new[] { partName, type, "", source, rate, reference, properties, signal };
            return (T)Annotator.AttachSingle(Part(partName), set, p, references);
        }

        private static string Text(BaseComponent panel, string name) => panel.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == name).text;

        private static void Click(Button button)
            => ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        private static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

        #endregion

        #region From JSON and from metadata

        [Fact]
        public void FromJson_PanelsOnTheNamedParts_BadJsonOnlyWarned()
        {
            MeetingScene();
            Part("Housing");
            string json = "{ \"AnnotationGroup\": [ { \"Target\": \"Housing\", \"AnnotationObjects\": [ { \"PrefabType\": \"RENDABEX_Scrollable_Text\","
                + " \"Contents\": [ { \"Type\": \"header\", \"Source\": \"Internal\", \"Url\": \"\", \"ItemReference\": \"Pump P-101\", \"RepeateAfter\": 0 },"
                + " { \"Type\": \"body\", \"Source\": \"Internal\", \"Url\": \"\", \"ItemReference\": \"Flow 12 m3/h\", \"RepeateAfter\": 0 } ],"
                + " \"Anchor\": { \"LocalPosition\": { \"x\": 0, \"y\": 1, \"z\": 0 }, \"LocalRotation\": { \"x\": 0, \"y\": 0, \"z\": 0, \"w\": 1 } },"
                + " \"OptionalParameters\": [ \"BodyBackgroundColor:#2C3F27\" ] } ] },"
                + " { \"Target\": \"Missing\", \"AnnotationObjects\": [ { \"PrefabType\": \"RENDABEX_Scrollable_Text\","
                + " \"Contents\": [ { \"Type\": \"body\", \"Source\": \"Internal\", \"Url\": \"\", \"ItemReference\": \"x\", \"RepeateAfter\": 0 } ],"
                + " \"Anchor\": { \"LocalPosition\": { \"x\": 0, \"y\": 0, \"z\": 0 }, \"LocalRotation\": { \"x\": 0, \"y\": 0, \"z\": 0, \"w\": 1 } } } ] } ] }";

            StartTestScene(json);
            var panel = model.GetComponentInChildren<ScrollableText>();
            Assert.NotNull(panel);
            Assert.Equal("Housing", panel.transform.parent.name);
            Assert.Equal(new Vector3(0f, 1f, 0f), panel.transform.localPosition);
            Assert.Equal("Pump P-101", Text(panel, "Header"));
            Assert.Equal("Flow 12 m3/h", panel.GetText());
            Assert.Equal(new Color(0x2C / 255f, 0x3F / 255f, 0x27 / 255f), panel.GetComponentInChildren<ScrollRect>().GetComponent<Image>().color);
            Assert.Contains(warnings, w => w.Contains("Could not find target 'Missing'"));

            StartTestScene("{ \"AnnotationGroup\": [ { \"Target\": ");
            Assert.Single(model.GetComponentsInChildren<BaseComponent>());
            Assert.Contains(warnings, w => w.StartsWith("Failed deserializing JSON"));
        }

        /// <summary>The JSON test scene: its file, templates and root, started on the next frame.</summary>
        private void StartTestScene(string json)
        {
            string file = Path.Combine(DataRoot, "annotations-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, json);
            GameObject go = Scenes.Inactive("TestStart");
            var start = go.AddComponent<TestStart>();
            start.jsonFilePath = file;
            start.annotationTemplates = Scenes.AnnotationTemplates(jsonScene: true);
            start.RunXRAnnotation(model);
            go.SetActive(true);
            EngineLoop.RunFor(0.1f);
        }

        [Theory]
        [InlineData("RENDABEX_Scrollable_Text", "alwaysfacecamera:true", "", true)]
        [InlineData("RENDABEX_Scrollable_Text", "nosignal:true", "", false)]
        [InlineData("RENDABEX_Scrollable_Text", "", "signal:false", false)]
        [InlineData("RENDABEX_Header_Text", "", "", false)]
        public void FromMetadata_PanelOfTheType_AtThePartsCentre_WithASignalUnlessRefused(string type, string properties, string signal, bool signalled)
        {
            MeetingScene();
            BaseComponent panel = Attach<BaseComponent>("Pump", type, "Local", "Pump P-101", properties, "0", signal);
            EngineLoop.RunFor(0.1f);

            Assert.Equal(type, panel.GetType().Name);
            Assert.Equal("Pump", panel.transform.parent.name);
            Assert.Equal(new Vector3(0f, 0.01f, 0f), panel.transform.localPosition);
            Assert.Equal(new Vector2(1600f, 900f), panel.CanvasRectTransform.sizeDelta);
            Assert.False(panel.transform.parent.GetComponent<MeshRenderer>().enabled);
            Assert.Equal("Pump P-101", Text(panel, panel is RENDABEX_Header_Text ? "Header" : "Body"));
            Assert.Equal(properties.Contains("alwaysfacecamera"), panel.AlwaysFaceCamera);
            RENDABEX_Signal sign = model.GetComponentsInChildren<RENDABEX_Signal>().SingleOrDefault();
            Assert.Equal(signalled, sign != null);
            if (signalled)
            {
                Assert.Equal("!", Text(sign, "Sign"));
                Assert.True(sign.AlwaysFaceCamera);
            }
        }

        #endregion

        #region Content

        [Fact]
        public void TextHeaderAndSign_ShowTheirText_AndTextFromAUrl_Refreshed()
        {
            string ticker = media.Put("ticker.txt", "Output 120 pcs/h");
            string board = media.Put("board.txt", "Hall 3 closed");
            MeetingScene();
            var local = Attach<RENDABEX_Header_Text>("Entrance", "RENDABEX_Header_Text", "Local", "Main entrance");
            var fetched = Attach<RENDABEX_Header_Text>("Ticker", "RENDABEX_Header_Text", "Server", ticker, "", "0.2");
            var sign = Attach<RENDABEX_Signal>("Board", "RENDABEX_Signal", "Server", board);

            Assert.Equal("Main entrance", Text(local, "Header"));
            Assert.True(EngineLoop.RunUntil(() => Text(fetched, "Header") == "Output 120 pcs/h" && Text(sign, "Sign") == "Hall 3 closed", 5));
            media.Put("ticker.txt", "Output 135 pcs/h");
            media.Put("board.txt", "Hall 3 open");
            Assert.True(EngineLoop.RunUntil(() => Text(fetched, "Header") == "Output 135 pcs/h", 5));
            EngineLoop.RunFor(0.5f);
            Assert.Equal("Hall 3 closed", Text(sign, "Sign"));
        }

        [Fact]
        public void Table_FromAUrl_OneRowPerHeader_AHeaderClickHidesItsRow()
        {
            string url = media.Put("parts.json", "[ { \"name\": \"Pump\", \"price\": 12.5 }, { \"name\": \"Valve\", \"price\": 7 } ]");
            MeetingScene();
            var table = Attach<RENDABEX_Scrollable_Table>("Store", "RENDABEX_Scrollable_Table", "Server", url + ";Name:Price");
            var rows = table.GetComponent<TableBehaviour>();
            Assert.True(EngineLoop.RunUntil(() => rows.tableRows.Count == 2 && rows.tableRowVisibility.Count == 2, 5));

            Assert.Equal(new[] { "Name", "Price" }, rows.tableRows.Select(r => r.head.text.text));
            Assert.Equal(new[] { "Pump", "Valve" }, rows.tableRows[0].column.Select(c => c.text.text));
            Assert.Equal(new[] { "12.5", "7" }, rows.tableRows[1].column.Select(c => c.text.text));

            Click(rows.tableRows[1].head.GetComponent<Button>());
            Assert.All(rows.tableRows[1].column, c => Assert.False(c.gameObject.activeSelf));
            Assert.All(rows.tableRows[0].column, c => Assert.True(c.gameObject.activeSelf));
            Click(rows.tableRows[1].head.GetComponent<Button>());
            Assert.All(rows.tableRows[1].column, c => Assert.True(c.gameObject.activeSelf));
        }

        [Fact]
        public void Image_SeveralPaged_AndTheChooserOfAMultiReference()
        {
            string a = media.Put("a.png", Png(40, 30)), b = media.Put("b.png", Png(50, 30)), c = media.Put("c.png", Png(60, 30));
            string front = media.Put("front.png", Png(8, 8));
            MeetingScene();
            var image = Attach<RENDABEX_Image>("Screen", "RENDABEX_Image", "Server", a + ";" + b);
            RawImage shown = image.GetComponentInChildren<RawImage>();
            Assert.True(EngineLoop.RunUntil(() => shown.texture != null && shown.texture.width == 40, 5));
            Assert.True(image.transform.Find("Canvas/Content/PageButtons").gameObject.activeSelf);
            EngineLoop.RunFor(0.2f);

            image.UpdatePointer(1);
            Assert.Equal(50, shown.texture.width);
            image.UpdatePointer(1);
            Assert.Equal(50, shown.texture.width);
            image.UpdatePointer(-1);
            Assert.Equal(40, shown.texture.width);

            var chooser = Attach<RENDABEX_Image>("Gallery", "RENDABEX_Image", "Server", a, "", "0", "",
                new[] { a + ";" + front + ";Front", c + ";;Back" });
            RawImage chosen = chooser.GetComponentInChildren<RawImage>();
            Assert.True(EngineLoop.RunUntil(() => chosen.texture != null && chooser.annotMultiReference.annotRefereces[0].ImgTexture != null, 5));
            EngineLoop.RunFor(0.2f);

            chooser.objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace();
            var dialog = UnityEngine.Object.FindObjectOfType<RENDABEXButtonListDialog>();
            Assert.NotNull(dialog);
            Button[] buttons = dialog.ButtonListContainer.GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Front", "Back" }, buttons.Select(x => x.GetComponentInChildren<TMP_Text>().text));
            Assert.Equal(8, buttons[0].GetComponentInChildren<RawImage>().texture.width);
            Click(buttons[1]);
            Assert.True(EngineLoop.RunUntil(() => chosen.texture != null && chosen.texture.width == 60, 5));
            Assert.Equal(RenderMode.ScreenSpaceOverlay, chooser.Canvas.renderMode);
        }

        [Fact]
        public void VideoAndAudio_Autostart_Loop_Fade_Seek()
        {
            string clip = media.Put("tour.mp4", new byte[] { 0, 0, 0, 24 });
            string jingle = media.Put("jingle.wav", new byte[] { 82, 73, 70, 70 });
            MeetingScene();
            var video = Attach<RENDABEX_Video>("Screen", "RENDABEX_Video", "Server", clip, "autostart:start;playmode:loop;fadetimer:0.3;volume:0.8;falloffsize:collider");
            VideoPlayer player = video.getVideoSource();
            player.SetUrlMedia(60, 1280, 720);
            AudioSource sound = player.GetComponent<AudioSource>();

            Assert.True(EngineLoop.RunUntil(() => player.isPlaying, 5));
            Assert.Equal(clip, player.url);
            Assert.True(player.isLooping);
            Assert.True(sound.volume < 0.8f);
            Assert.True(EngineLoop.RunUntil(() => sound.volume == 0.8f, 2));
            Assert.Equal(Mathf.Max(video.objRange.size.x, video.objRange.size.y) / 2, sound.maxDistance);
            video.VideoControls.SecondsTo();
            Assert.Equal(5, player.time);
            video.VideoControls.SecondsBack();
            video.VideoControls.SecondsBack();
            Assert.Equal(0, player.time);
            EngineLoop.RunFor(0.1f);
            video.VideoControls.PlayPause();
            Assert.False(player.isPlaying);

            var audio = Attach<RENDABEX_Header_Audio>("Speaker", "RENDABEX_Header_Audio", "Server", jingle, "autostart:start;playmode:loop;fadetimer:0.3;volume:0.5");
            AudioSource source = audio.GetComponentInChildren<AudioSource>();
            Assert.True(EngineLoop.RunUntil(() => source.isPlaying, 5));
            Assert.Equal("jingle.wav", Text(audio, "Header"));
            Assert.True(source.loop);
            Assert.True(EngineLoop.RunUntil(() => source.volume == 0.5f, 2));
            audio.Stop();
            Assert.True(source.isPlaying);
            Assert.True(EngineLoop.RunUntil(() => !source.isPlaying, 2));
        }

        [Fact]
        public void Document_DownloadedWithProgress_ThenOpened()
        {
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 manual");
            string file = media.Put("manual.pdf", pdf, 400);
            string preview = media.Put("manual.png", Png(30, 40));
            MeetingScene();
            var document = Attach<RENDABEX_Document>("Manual", "RENDABEX_Document", "Server", file + ";" + preview);
            Assert.True(EngineLoop.RunUntil(() => document.GetComponentInChildren<RawImage>().texture != null, 5));

            document.objRange.GetComponent<RENDABEXOpenDocument>().CanvasUpdate(document.DownloadFile);
            EngineLoop.RunFrame();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>());
            string path = Application.temporaryCachePath + "/manual.pdf";
            Assert.True(EngineLoop.RunUntil(() => Application.OpenedURLs.Contains(path), 5));
            Assert.Equal(pdf, File.ReadAllBytes(path));
            EngineLoop.RunFrame();
            Assert.Null(UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>());
        }

        #endregion

        #region Show, hide and full screen

        [Fact]
        public void ShowAndHide_OneByOne_AndAllAtOnce()
        {
            MeetingScene();
            var first = Attach<RENDABEX_Scrollable_Text>("Pump", "RENDABEX_Scrollable_Text", "Local", "Pump");
            var second = Attach<RENDABEX_Header_Text>("Valve", "RENDABEX_Header_Text", "Local", "Valve");
            EngineLoop.RunFrame();

            first.Hide();
            Assert.False(first.IsEnabled);
            Assert.False(first.CanvasGroup.interactable);
            Assert.True(EngineLoop.RunUntil(() => !first.Canvas.gameObject.activeSelf, 2));
            Assert.Equal(0f, first.CanvasGroup.alpha);
            Assert.True(second.Canvas.gameObject.activeSelf);

            first.Show();
            Assert.True(first.Canvas.gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => first.CanvasGroup.alpha == 1f && first.CanvasGroup.interactable, 2));

            XR_AnnotationManager.HideAllComponents();
            Assert.True(EngineLoop.RunUntil(() => model.GetComponentsInChildren<BaseComponent>().All(p => !p.Canvas.gameObject.activeSelf), 2));
            Assert.Equal(3, model.GetComponentsInChildren<BaseComponent>().Length);
        }

        [Fact]
        public void FullScreen_AndBackWithEscape()
        {
            MeetingScene();
            var panel = Attach<RENDABEX_Scrollable_Text>("Pump", "RENDABEX_Scrollable_Text", "Local", "Pump");
            EngineLoop.RunFrame();
            Canvas canvas = panel.Canvas;
            Vector3 position = canvas.transform.position, scale = canvas.transform.localScale;
            Player input = ReInput.players.GetPlayer(0);
            bool RuleSet(string tag) => input.controllers.maps.mapEnabler.ruleSets.Find(r => r.tag == tag).enabled;

            panel.objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace();
            Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
            Assert.Same(model.transform, canvas.transform.parent);
            Assert.Equal(Vector3.one, canvas.transform.localScale);
            Assert.Equal(200, canvas.sortingOrder);
            Assert.True(RuleSet("UI"));
            Assert.False(RuleSet("GAME"));
            Assert.True(Cursor.visible);

            UnityEngine.Input.SetKey(KeyCode.Escape, true);
            EngineLoop.RunFrame();
            UnityEngine.Input.SetKey(KeyCode.Escape, false);
            Assert.Equal(RenderMode.WorldSpace, canvas.renderMode);
            Assert.Same(panel.transform, canvas.transform.parent);
            Assert.Equal(position, canvas.transform.position);
            Assert.Equal(scale, canvas.transform.localScale);
            Assert.Equal(100, canvas.sortingOrder);
            Assert.True(RuleSet("GAME"));
            Assert.False(RuleSet("UI"));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        #endregion
    }

    /// <summary>
    /// A presenter's panels in a meeting: the image index, the video position and its play
    /// state go to the server and come back to every client (this one included) through the
    /// annotation's networked state.
    /// </summary>
    public class AnnotationSyncTests : MeetingTest
    {
        private readonly MediaServer media = new MediaServer();

        public override void Dispose()
        {
            base.Dispose();
            media.Dispose();
        }

        [Fact]
        public void Presenter_ImageIndexVideoPositionAndPlayState_ComeBackThroughTheServer()
        {
            string a = media.Put("a.png", new Texture2D(40, 30).EncodeToPNG()), b = media.Put("b.png", new Texture2D(50, 30).EncodeToPNG());
            string clip = media.Put("tour.mp4", new byte[] { 0, 0, 0, 24 });
            string hallFile = media.Put("hall.fbx", new byte[] { 1, 2, 3 });
            StartMeetingServer("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"defaultRole\": \"presenter\", \"assets\": [ { \"id\": 1,"
                + " \"name\": \"Hall\", \"mode\": 2, \"stgPreSgnPath\": \"" + hallFile + "\", \"stgRelPath\": \"hall.fbx\", \"stgChecksum\": \"1\" } ] }");
            JoinAsClient("DEMO", "Ann");
            // The meeting scene with the user's rights, which the presenter role sets.
            SceneManager.RegisterSceneBuilder(Scenes.Game, () =>
            {
                Scenes.BuildMeeting();
                if (UnityEngine.Object.FindObjectOfType<RENDABEXUserRightsManager>() == null)
                {
                    new GameObject("UserRights").AddComponent<RENDABEXUserRightsManager>();
                }
            });
            Assert.True(JoinedWithPlayer(), Server.Output);
            GameObject hall = null;
            RENDABEXAnnotationsSyncManager sync = null;
            Assert.True(EngineLoop.RunUntil(() => (hall = GameObject.FindGameObjectWithTag("RENDABEXModel")) != null
                && ManagerService<RENDABEXAnnotationsSyncManager>.TryGetManager("DEMO", out sync) && RENDABEXUserRightsManager.Instance.Presenter, 20), Server.Output);
            // The local player's start sets the client start (RENDABEXPlayerController.StartMeeting on main); the main camera is the player's.
            RENDABEXUserRightsManager.Instance.isClientStarted = true;
            if (Camera.main == null)
            {
                new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            }
            PrefabSetSCO set = Scenes.AnnotationTemplates();

            var image = (RENDABEX_Image)Attach(hall, sync, set, "Screen", "RENDABEX_Image", a + ";" + b);
            RawImage shown = image.GetComponentInChildren<RawImage>();
            Assert.True(EngineLoop.RunUntil(() => shown.texture != null && shown.texture.width == 40, 20));
            image.UpdatePointer(1);
            Assert.Equal(40, shown.texture.width);
            Assert.True(EngineLoop.RunUntil(() => shown.texture.width == 50, 10));
            Assert.Equal(1f, image.annotationObj.information);

            var video = (RENDABEX_Video)Attach(hall, sync, set, "Wall", "RENDABEX_Video", clip);
            VideoPlayer player = video.getVideoSource();
            player.SetUrlMedia(60, 1280, 720);
            Assert.True(EngineLoop.RunUntil(() => video.annotationObj != null && player.isPaused, 20));
            EngineLoop.RunFor(0.1f);
            video.VideoControls.Play();
            Assert.False(player.isPlaying);
            Assert.True(EngineLoop.RunUntil(() => player.isPlaying, 10));
            EngineLoop.RunFor(0.1f);
            video.VideoControls.SecondsTo();
            Assert.True(EngineLoop.RunUntil(() => Math.Abs(player.time - 5.1) < 0.01 && player.isPlaying, 10));
            EngineLoop.RunFor(0.1f);
            video.VideoControls.PlayPause();
            Assert.True(EngineLoop.RunUntil(() => !player.isPlaying, 10));
            Assert.Equal(5.1, player.time, 2);
            Assert.Equal(-5.1f, video.annotationObj.information, 2);
        }

        /// <summary>
        /// As the model loader does for a part whose metadata asks for a presenter panel: the
        /// networked dummy first, then the panel.
        /// </summary>
        private static BaseComponent Attach(GameObject model, RENDABEXAnnotationsSyncManager sync, PrefabSetSCO set, string partName, string type, string reference)
        {
            var part = new GameObject(partName);
            part.transform.SetParent(model.transform, false);
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.8f, 0f, -0.45f), new Vector3(0.8f, 0.02f, 0.45f) } };
            sync.SpawnAnnotation(partName, model);
            return Annotator.AttachSingle(part, set, new[] { partName, type, "", "Server", "0", reference, "presenter:true", "nosignal" });
        }
    }
}
