/*
 * Tests the media annotation panels in the running engine. The first class sets up a bare meeting
 * scene by hand, loads panels from a JSON file onto named parts and reads the warnings written to
 * the log. The second class joins a meeting and adds a model whose parts carry annotation
 * metadata. It then drives each panel through its content, controls, full screen, range and
 * presenter sync. After building its scene, each test advances the engine with
 * EngineLoop.RunFrame, RunFor or RunUntil, so coroutines, fetches from the local MediaServer and
 * server round trips can finish before it asserts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using beldenia.XR_MediaAnnotations;
using beldenia.XR_MediaAnnotations.UI;
using Host;
using RENDABEX.I4.UI.Dialogs;
using RENDABEX.i4MEETING.Player.Manager;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
namespace Tests
{
    /// <summary>
    /// Media annotations outside a meeting: the panels that the JSON test scene puts on the named
    /// parts of a model.
    /// </summary>
    public class AnnotationTests : EngineTest
    {
        /// <summary>
        /// Holds the message of each warning logged while the test instance lives. The JSON test
        /// searches it for the missing-target and failed-deserializing warnings. Errors and plain
        /// logs are not kept.
        /// </summary>
        private readonly List<string> warnings = new List<string>();
        /// <summary>
        /// Root that Part hangs parts under and that the JSON test scene runs against. MeetingScene
        /// sets it, so MeetingScene must run before Part or StartTestScene.
        /// </summary>
        private GameObject model;

        public AnnotationTests()
        {
            // xunit builds a new instance for each test, so each test gets its own subscription
            // and its own list. Dispose removes the subscription again.
            Application.logMessageReceived += OnLog;
        }

        public override void Dispose()
        {
            // Unsubscribes before the base teardown runs, so messages logged while the engine is
            // torn down are not added to this list.
            Application.logMessageReceived -= OnLog;
            base.Dispose();
        }

        private void OnLog(string message, string stack, LogType type)
        {
            // Only warnings are kept. The JSON test expects bad input to be reported this way,
            // without an exception stopping the load.
            if (type == LogType.Warning)
            {
                warnings.Add(message);
            }
        }

        #region Scene

        /// <summary>The meeting's camera, dialogs, cursor, user rights and annotation manager, and a model.</summary>
        private void MeetingScene()
        {
            // The MainCamera tag lets Camera.main find this camera. It sits 1.7 m up and 6 m back
            // from the origin, where the model root is placed.
            var camera = new GameObject("Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 1.7f, -6f);
            // The canvas starts inactive, so every manager component is added before any of them
            // wakes. SetActive(true) below activates them together.
            GameObject ui = Scenes.Inactive("MeetingCanvas");
            ui.AddComponent<Canvas>();
            Scenes.AddInput(ui);
            Scenes.BuildDialogManager(ui.transform);
            Scenes.Child(ui.transform, "CursorManager").AddComponent<RENDABEXCursorManager>();
            // Set by the local player's start in a meeting (RENDABEXPlayerController).
            Scenes.Child(ui.transform, "UserRights").AddComponent<RENDABEXUserRightsManager>().isClientStarted = true;
            Scenes.AddAnnotationManager(ui.transform);
            ui.SetActive(true);
            // A bare root with no mesh of its own; Part adds the meshes under it.
            model = new GameObject("Model");
            // One frame lets the newly active managers start before a test adds parts or runs the
            // JSON scene.
            EngineLoop.RunFrame();
        }

        /// <summary>A flat part of the model (x by z, as models lie), 1.6 m by 0.9 m.</summary>
        private GameObject Part(string name)
        {
            var part = new GameObject(name);
            part.transform.SetParent(model.transform, false);
            // Two corner vertices are enough to give the mesh its bounds. x spans -0.8 to 0.8 (1.6
            // m), z spans -0.45 to 0.45 (0.9 m) and y spans 0 to 0.02, so the part is a thin slab
            // lying flat.
            part.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.8f, 0f, -0.45f), new Vector3(0.8f, 0.02f, 0.45f) } };
            part.AddComponent<MeshRenderer>();
            return part;
        }

        /// <summary>
        /// Returns the text of the first TMP text element with this object name under the panel,
        /// inactive ones included. First throws if no element has that name.
        /// </summary>
        internal static string Text(BaseComponent panel, string name) => panel.GetComponentsInChildren<TMP_Text>(true).First(t => t.name == name).text;

        /// <summary>
        /// Sends a pointer click straight to the button's click handler through the current
        /// EventSystem, without a raycast. The button does not have to be visible on screen, and
        /// its onClick runs before this returns.
        /// </summary>
        internal static void Click(Button button)
            => ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        /// <summary>
        /// PNG bytes of a blank texture. The tests tell loaded images apart only by width, so the
        /// pixels never matter.
        /// </summary>
        internal static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

        #endregion

        #region From JSON

        [Fact]
        public void FromJson_PanelsOnTheNamedParts_BadJsonOnlyWarned()
        {
            // The JSON has two groups. Housing exists and gets a panel; Missing does not exist, so
            // only a warning is logged for it.
            MeetingScene();
            Part("Housing");
            // Housing's panel gets a header and a body entry, an anchor one metre up, and a body
            // background colour given as an optional parameter.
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
            // The anchor's LocalPosition (0, 1, 0) is applied relative to Housing, the panel's
            // parent.
            Assert.Equal(new Vector3(0f, 1f, 0f), panel.transform.localPosition);
            Assert.Equal("Pump P-101", Text(panel, "Header"));
            Assert.Equal("Flow 12 m3/h", panel.GetText());
            // The hex colour #2C3F27 is read byte by byte and scaled to 0–1: red 0x2C is 44/255 ≈
            // 0.173. The colour lands on the Image of the scroll view that holds the body.
            Assert.Equal(new Color(0x2C / 255f, 0x3F / 255f, 0x27 / 255f), panel.GetComponentInChildren<ScrollRect>().GetComponent<Image>().color);
            Assert.Contains(warnings, w => w.Contains("Could not find target 'Missing'"));

            // A truncated document fails to deserialize and adds nothing. The single panel from
            // the first run is still the only BaseComponent under the model.
            StartTestScene("{ \"AnnotationGroup\": [ { \"Target\": ");
            Assert.Single(model.GetComponentsInChildren<BaseComponent>());
            Assert.Contains(warnings, w => w.StartsWith("Failed deserializing JSON"));
        }

        /// <summary>The JSON test scene: its file, templates and root, started on the next frame.</summary>
        private void StartTestScene(string json)
        {
            // Each call writes to a new file name (a GUID in N format, 32 hex digits with no
            // dashes). The two runs in one test therefore never read each other's file.
            string file = Path.Combine(DataRoot, "annotations-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(file, json);
            // The starter is created inactive so its path and templates are set before it wakes.
            // RunXRAnnotation receives the model first, and the 0.1 s run after activation lets
            // the file load and the panels be placed.
            GameObject go = Scenes.Inactive("TestStart");
            var start = go.AddComponent<TestStart>();
            start.jsonFilePath = file;
            start.annotationTemplates = Scenes.AnnotationTemplates(jsonScene: true);
            start.RunXRAnnotation(model);
            go.SetActive(true);
            EngineLoop.RunFor(0.1f);
        }

        #endregion
    }

    /// <summary>
    /// Media annotations on the parts of a model that the operator adds to a meeting, made by the
    /// model's loader from each part's metadata: the panel of each type and its content (text,
    /// table, image, video, audio, document), its controls (page buttons, the show/hide button),
    /// full screen and back, its range, and a presenter's panel state that goes to the server and
    /// comes back to every client (this one included) through the annotation's networked state.
    /// </summary>
    public class AnnotationPanelTests : MeetingTest
    {
        /// <summary>A flat part (x by z, as models lie), 1.6 m by 0.9 m.</summary>
        internal static readonly Vector3 Flat = new Vector3(1.6f, 0.02f, 0.9f);
        /// <summary>
        /// Local server for every URL the panels fetch. Put returns a file's URL, and putting the
        /// same name again replaces the content while a test is running.
        /// </summary>
        private readonly MediaServer media = new MediaServer();
        private GameObject model;

        public override void Dispose()
        {
            // The meeting and its panels are torn down first, and the media server is closed after
            // that.
            base.Dispose();
            media.Dispose();
        }

        #region Model

        /// <summary>The operator adds a model with these flat parts (3 m apart along x), loaded with its panels.</summary>
        private void AddAnnotatedModel(params (string part, (string, string)[] metadata)[] parts)
        {
            var file = new GlbModel();
            for (int i = 0; i < parts.Length; i++)
            {
                // Parts sit 3 m apart along x at z = 5, all with the flat size. For example, the
                // third part (i = 2) is centred at (6, 0, 5).
                file.Part(parts[i].part, new Vector3(3f * i, 0f, 5f), Flat, parts[i].metadata);
            }
            // The GLB bytes are served as hall.glb, and the loaded model is kept so Part can find
            // parts under it by name.
            model = AddModel(media, "hall.glb", file.Bytes);
        }

        /// <summary>A part's annotation metadata: type, source, reference, properties, update rate, signal and the chooser's references.</summary>
        internal static (string, string)[] Annotation(string type, string source, string reference, string properties = null, string rate = null, string signal = null, params string[] references)
        {
            // The three keys every annotation needs come first. Each optional key is added only
            // when its argument is not null, so a missing argument leaves the key out instead of
            // setting an empty value.
            var metadata = new List<(string, string)> { ("AnnotType", type), ("AnnotSource", source), ("AnnotReference", reference) };
            foreach (var (key, value) in new[] { ("AnnotProperties", properties), ("AnnotUpdateRate", rate), ("AnnotSignal", signal) })
            {
                if (value != null)
                {
                    metadata.Add((key, value));
                }
            }
            // Chooser references are numbered from zero: two references become AnnotReference_0
            // and AnnotReference_1.
            metadata.AddRange(references.Select((r, i) => ("AnnotReference_" + i, r)));
            return metadata.ToArray();
        }

        /// <summary>
        /// Searches the active transforms of the whole model, the root included, by name. First
        /// throws if none matches.
        /// </summary>
        private GameObject Part(string name) => model.GetComponentsInChildren<Transform>().First(t => t.name == name).gameObject;

        /// <summary>The panel the loader attached to the part (a signal, if any, comes after it).</summary>
        private T Panel<T>(string part) where T : BaseComponent => Part(part).GetComponentsInChildren<T>().First();

        private static string Text(BaseComponent panel, string name) => AnnotationTests.Text(panel, name);

        private static void Click(Button button) => AnnotationTests.Click(button);

        private static byte[] Png(int width, int height) => AnnotationTests.Png(width, height);

        /// <summary>
        /// Page buttons sit under Content/PageButtons on the panel's canvas. Find returns null for
        /// an unknown name, and GetComponent on that throws.
        /// </summary>
        internal static Button PageButton(RENDABEX_Image image, string name) => image.Canvas.transform.Find("Content/PageButtons/" + name).GetComponent<Button>();

        #endregion

        #region Panels from metadata

        [Fact]
        public void FromMetadata_PanelOfTheType_AtThePartsCentre_WithASignalUnlessRefused()
        {
            JoinMeeting();
            // Pump keeps the default signal and turns to face the camera. Valve turns the signal
            // off through its properties, Tank through its signal metadata, and the header-text
            // Gauge gets no signal in this test.
            AddAnnotatedModel(("Pump", Annotation("RENDABEX_Scrollable_Text", "Local", "Pump P-101", "alwaysfacecamera:true")),
                ("Valve", Annotation("RENDABEX_Scrollable_Text", "Local", "Valve V-7", "nosignal:true")),
                ("Tank", Annotation("RENDABEX_Scrollable_Text", "Local", "Tank T-2", signal: "signal:false")),
                ("Gauge", Annotation("RENDABEX_Header_Text", "Local", "Gauge G-1")));
            // A tenth of a second lets the loader attach every panel and signal.
            EngineLoop.RunFor(0.1f);

            foreach (var (part, type, text, signalled) in new[]
            {
                ("Pump", "RENDABEX_Scrollable_Text", "Pump P-101", true), ("Valve", "RENDABEX_Scrollable_Text", "Valve V-7", false),
                ("Tank", "RENDABEX_Scrollable_Text", "Tank T-2", false), ("Gauge", "RENDABEX_Header_Text", "Gauge G-1", false),
            })
            {
                // Panel takes the first BaseComponent under the part. This is the panel only if
                // the loader puts it before any signal, as the summary of Panel states.
                BaseComponent panel = Panel<BaseComponent>(part);
                Assert.Equal(type, panel.GetType().Name);
                Assert.Same(Part(part).transform, panel.transform.parent);
                Assert.Equal(Vector3.zero, panel.transform.localPosition);
                // The 1.6 m by 0.9 m part becomes a 1600 by 900 canvas, which is 1000 canvas units
                // per metre.
                Assert.Equal(new Vector2(1600f, 900f), panel.CanvasRectTransform.sizeDelta);
                // The part's own mesh is hidden because the panel now stands in its place.
                Assert.False(Part(part).GetComponent<MeshRenderer>().enabled);
                // Header text panels show their reference in the element named Header; the
                // scrollable text shows it in Body.
                Assert.Equal(text, Text(panel, panel is RENDABEX_Header_Text ? "Header" : "Body"));
                Assert.Equal(part == "Pump", panel.AlwaysFaceCamera);
                // SingleOrDefault also checks that no part carries more than one signal.
                RENDABEX_Signal sign = Part(part).GetComponentsInChildren<RENDABEX_Signal>().SingleOrDefault();
                Assert.Equal(signalled, sign != null);
                if (signalled)
                {
                    Assert.Equal("!", Text(sign, "Sign"));
                    Assert.True(sign.AlwaysFaceCamera);
                }
            }
        }

        #endregion

        #region Content

        [Fact]
        public void TextHeaderAndSign_ShowTheirText_AndTextFromAUrl_Refreshed()
        {
            string ticker = media.Put("ticker.txt", "Output 120 pcs/h");
            string board = media.Put("board.txt", "Hall 3 closed");
            JoinMeeting();
            AddAnnotatedModel(("Entrance", Annotation("RENDABEX_Header_Text", "Local", "Main entrance")),
                ("Ticker", Annotation("RENDABEX_Header_Text", "Server", ticker, rate: "0.2")),
                ("Board", Annotation("RENDABEX_Signal", "Server", board)));
            var fetched = Panel<RENDABEX_Header_Text>("Ticker");
            var sign = Panel<RENDABEX_Signal>("Board");

            Assert.Equal("Main entrance", Text(Panel<RENDABEX_Header_Text>("Entrance"), "Header"));
            // Both texts fetched from their URLs must arrive within 5 s.
            Assert.True(EngineLoop.RunUntil(() => Text(fetched, "Header") == "Output 120 pcs/h" && Text(sign, "Sign") == "Hall 3 closed", 5));
            // Both files change on the server, but only the ticker shows its new text. Half a
            // second later the signal still shows the first text it fetched.
            media.Put("ticker.txt", "Output 135 pcs/h");
            media.Put("board.txt", "Hall 3 open");
            Assert.True(EngineLoop.RunUntil(() => Text(fetched, "Header") == "Output 135 pcs/h", 5));
            EngineLoop.RunFor(0.5f);
            Assert.Equal("Hall 3 closed", Text(sign, "Sign"));
        }

        [Fact]
        public void Table_FromAUrl_OneRowPerHeader_AHeaderClickHidesItsRow()
        {
            // Two records with name and price. In the reference, the part after the semicolon,
            // Name:Price, gives the table's headers.
            string url = media.Put("parts.json", "[ { \"name\": \"Pump\", \"price\": 12.5 }, { \"name\": \"Valve\", \"price\": 7 } ]");
            JoinMeeting();
            AddAnnotatedModel(("Store", Annotation("RENDABEX_Scrollable_Table", "Server", url + ";Name:Price")));
            var rows = Panel<RENDABEX_Scrollable_Table>("Store").GetComponent<TableBehaviour>();
            // tableRows and tableRowVisibility fill only after the download. The wait checks that
            // both hold one entry per header.
            Assert.True(EngineLoop.RunUntil(() => rows.tableRows.Count == 2 && rows.tableRowVisibility.Count == 2, 5));

            // The table is laid out sideways: row 0 is Name with Pump and Valve, row 1 is Price
            // with 12.5 and 7, one cell per record.
            Assert.Equal(new[] { "Name", "Price" }, rows.tableRows.Select(r => r.head.text.text));
            Assert.Equal(new[] { "Pump", "Valve" }, rows.tableRows[0].column.Select(c => c.text.text));
            Assert.Equal(new[] { "12.5", "7" }, rows.tableRows[1].column.Select(c => c.text.text));

            // Clicking a header hides only the cells of its own row. Clicking it again shows them.
            Click(rows.tableRows[1].head.GetComponent<Button>());
            Assert.All(rows.tableRows[1].column, c => Assert.False(c.gameObject.activeSelf));
            Assert.All(rows.tableRows[0].column, c => Assert.True(c.gameObject.activeSelf));
            Click(rows.tableRows[1].head.GetComponent<Button>());
            Assert.All(rows.tableRows[1].column, c => Assert.True(c.gameObject.activeSelf));
        }

        [Fact]
        public void Table_InFullScreen_ShowsEveryRow_AlsoOneHiddenInTheWorld()
        {
            string url = media.Put("parts.json", "[ { \"name\": \"Pump\", \"price\": 12.5 } ]");
            JoinMeeting();
            AddAnnotatedModel(("Store", Annotation("RENDABEX_Scrollable_Table", "Server", url + ";Name:Price")));
            var table = Panel<RENDABEX_Scrollable_Table>("Store");
            var rows = table.GetComponent<TableBehaviour>();
            // Waiting for two visibility entries means both header rows exist.
            Assert.True(EngineLoop.RunUntil(() => rows.tableRowVisibility.Count == 2, 5));
            var toScreen = table.objRange.GetComponent<RENDABEXWorldToScreenCanvas>();

            // The Price row is hidden while the panel is in the world.
            Click(rows.tableRows[1].head.GetComponent<Button>());
            // Each CanvasSpace call switches the panel: the first to full screen, the second back
            // to the world. Back in the world, the hidden row's object is inactive; the third call
            // goes to full screen again and the row shows.
            toScreen.CanvasSpace();
            toScreen.CanvasSpace();
            Assert.False(rows.tableRows[1].gameObject.activeSelf);
            toScreen.CanvasSpace();
            Assert.True(rows.tableRows[1].gameObject.activeSelf);
        }

        [Fact]
        public void Image_SeveralPagedByItsButtons_AndTheChooserOfAMultiReference_ASingleImageAfterASet()
        {
            // Widths 40, 50 and 60 tell a, b and c apart once loaded. front is an 8-pixel
            // thumbnail.
            string a = media.Put("a.png", Png(40, 30)), b = media.Put("b.png", Png(50, 30)), c = media.Put("c.png", Png(60, 30));
            string front = media.Put("front.png", Png(8, 8));
            JoinMeeting();
            // Two URLs joined by a semicolon make a paged set. Each chooser reference is URLs,
            // then a thumbnail, then a label. In c;;Back the thumbnail is left empty.
            AddAnnotatedModel(("Screen", Annotation("RENDABEX_Image", "Server", a + ";" + b)),
                ("Gallery", Annotation("RENDABEX_Image", "Server", a + ";" + b, references: new[] { a + ";" + b + ";" + front + ";Front", c + ";;Back" })));
            var image = Panel<RENDABEX_Image>("Screen");
            RawImage shown = image.GetComponentInChildren<RawImage>();
            // The first page of the set is a, which is 40 wide.
            Assert.True(EngineLoop.RunUntil(() => shown.texture != null && shown.texture.width == 40, 5));
            // The page buttons show because the reference holds more than one image.
            Assert.True(image.Canvas.transform.Find("Content/PageButtons").gameObject.activeSelf);
            EngineLoop.RunFor(0.2f);

            // Next moves to b (50). A second Next stays at 50, because paging stops at the last
            // page instead of wrapping. Previous returns to a.
            Click(PageButton(image, "Next"));
            Assert.Equal(50, shown.texture.width);
            Click(PageButton(image, "Next"));
            Assert.Equal(50, shown.texture.width);
            Click(PageButton(image, "Previous"));
            Assert.Equal(40, shown.texture.width);

            // The chooser offers the set and a single picture; the single one is shown after the set.
            var chooser = Panel<RENDABEX_Image>("Gallery");
            RawImage chosen = chooser.GetComponentInChildren<RawImage>();
            // The wait also covers the first reference's thumbnail, which the chooser dialog shows
            // on its button.
            Assert.True(EngineLoop.RunUntil(() => chosen.texture != null && chosen.texture.width == 40 && chooser.annotMultiReference.annotRefereces[0].ImgTexture != null, 5));
            EngineLoop.RunFor(0.2f);
            // For a panel with chooser references, going to full screen opens a button list dialog
            // with one button per reference, in reference order.
            chooser.objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace();
            var dialog = UnityEngine.Object.FindObjectOfType<RENDABEXButtonListDialog>();
            Assert.NotNull(dialog);
            Button[] buttons = dialog.ButtonListContainer.GetComponentsInChildren<Button>();
            Assert.Equal(new[] { "Front", "Back" }, buttons.Select(x => x.GetComponentInChildren<TMP_Text>().text));
            Assert.Equal(8, buttons[0].GetComponentInChildren<RawImage>().texture.width);
            // Picking Back loads c (60 wide) on the overlay canvas. The page buttons are hidden
            // because c is a single image.
            Click(buttons[1]);
            Assert.True(EngineLoop.RunUntil(() => chosen.texture != null && chosen.texture.width == 60, 5));
            Assert.Equal(RenderMode.ScreenSpaceOverlay, chooser.Canvas.renderMode);
            Assert.False(chooser.Canvas.transform.Find("Content/PageButtons").gameObject.activeSelf);
        }

        [Fact]
        public void Image_TheChooserPicksASingleImageAfterASet_TheProgressCloses_PickedAgainItStays()
        {
            string a = media.Put("a.png", Png(40, 30)), b = media.Put("b.png", Png(50, 30)), c = media.Put("c.png", Png(60, 30));
            string front = media.Put("front.png", Png(8, 8));
            JoinMeeting();
            AddAnnotatedModel(("Gallery", Annotation("RENDABEX_Image", "Server", a + ";" + b, references: new[] { a + ";" + b + ";" + front + ";Front", c + ";;Back" })));
            var chooser = Panel<RENDABEX_Image>("Gallery");
            RawImage chosen = chooser.GetComponentInChildren<RawImage>();
            Assert.True(EngineLoop.RunUntil(() => chosen.texture != null && chosen.texture.width == 40 && chooser.annotMultiReference.annotRefereces[0].ImgTexture != null, 5));
            EngineLoop.RunFor(0.2f);
            var toScreen = chooser.objRange.GetComponent<RENDABEXWorldToScreenCanvas>();
            // Two rounds: go to full screen, pick Back, wait until c shows and the progress dialog
            // has closed, then go back to the world. The second round picks the same image again,
            // and its progress dialog must close too.
            for (int pick = 0; pick < 2; pick++)
            {
                toScreen.CanvasSpace();
                Click(UnityEngine.Object.FindObjectOfType<RENDABEXButtonListDialog>().ButtonListContainer.GetComponentsInChildren<Button>()[1]);
                Assert.True(EngineLoop.RunUntil(() => chosen.texture != null && chosen.texture.width == 60 && UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>() == null, 5));
                toScreen.CanvasSpace();
                EngineLoop.RunFrame();
            }
        }

        [Fact]
        public void VideoAndAudio_Autostart_Loop_Fade_Seek()
        {
            string clip = media.Put("tour.mp4", new byte[] { 0, 0, 0, 24 });
            string jingle = media.Put("jingle.wav", new byte[] { 82, 73, 70, 70 });
            JoinMeeting();
            // The video starts on its own, loops, fades up over 0.3 s to volume 0.8, and sizes its
            // sound falloff by the collider with falloff:false.
            AddAnnotatedModel(("Screen", Annotation("RENDABEX_Video", "Server", clip, "autostart:start;playmode:loop;fadetimer:0.3;volume:0.8;falloffsize:collider;falloff:false")),
                ("Speaker", Annotation("RENDABEX_Header_Audio", "Server", jingle, "autostart:start;playmode:loop;fadetimer:0.3;volume:0.5")));
            var video = Panel<RENDABEX_Video>("Screen");
            VideoPlayer player = video.getVideoSource();
            player.SetUrlMedia(60, 1280, 720);
            AudioSource sound = player.GetComponent<AudioSource>();

            Assert.True(EngineLoop.RunUntil(() => player.isPlaying, 5));
            Assert.Equal(clip, player.url);
            Assert.True(player.isLooping);
            // Right after starting, the fade has not yet reached 0.8; within 2 s it has.
            Assert.True(sound.volume < 0.8f);
            Assert.True(EngineLoop.RunUntil(() => sound.volume == 0.8f, 2));
            // The sound's maxDistance is half the larger side of the range collider. The custom
            // rolloff is still 1 at its far end, so distance does not lower the volume.
            Assert.Equal(Mathf.Max(video.objRange.size.x, video.objRange.size.y) / 2, sound.maxDistance);
            Assert.Equal(1f, sound.GetCustomCurve(AudioSourceCurveType.CustomRolloff).Evaluate(1f));
            // SecondsTo jumps from 0 to 5 s. Two SecondsBack calls would reach -5 s, but the time
            // stops at 0.
            video.VideoControls.SecondsTo();
            Assert.Equal(5, player.time);
            video.VideoControls.SecondsBack();
            video.VideoControls.SecondsBack();
            Assert.Equal(0, player.time);
            EngineLoop.RunFor(0.1f);
            // PlayPause on a playing video pauses it.
            video.VideoControls.PlayPause();
            Assert.False(player.isPlaying);

            var audio = Panel<RENDABEX_Header_Audio>("Speaker");
            AudioSource source = audio.GetComponentInChildren<AudioSource>();
            Assert.True(EngineLoop.RunUntil(() => source.isPlaying, 5));
            // The audio header shows the file name taken from the URL.
            Assert.Equal("jingle.wav", Text(audio, "Header"));
            Assert.True(source.loop);
            Assert.True(EngineLoop.RunUntil(() => source.volume == 0.5f, 2));
            // Stop fades out first: the source is still playing right after the call and stops
            // within 2 s.
            audio.Stop();
            Assert.True(source.isPlaying);
            Assert.True(EngineLoop.RunUntil(() => !source.isPlaying, 2));
        }

        [Fact]
        public void Image_InFullScreen_ZoomsWithTheMouseWheel_TheScrolledAreaFollows_BackInTheWorldAtItsSize()
        {
            string plan = media.Put("plan.png", Png(80, 40));
            JoinMeeting();
            AddAnnotatedModel(("Plan", Annotation("RENDABEX_Image", "Server", plan)));
            var image = Panel<RENDABEX_Image>("Plan");
            RawImage picture = image.GetComponentInChildren<RawImage>();
            Assert.True(EngineLoop.RunUntil(() => picture.texture != null, 5));
            EngineLoop.RunFor(0.1f);
            var rect = (RectTransform)picture.transform;
            Vector2 size = rect.sizeDelta;
            // In the world the wheel does not change the picture's size.
            Wheel(1f);
            Assert.Equal(size, rect.sizeDelta);

            image.objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace();
            EngineLoop.RunFrame();
            size = rect.sizeDelta;
            // Each wheel step up scales the picture by 1.1 and each step down by 0.9. One up and
            // one down therefore leave it at 0.99 of its size, not back where it started.
            Wheel(1f);
            Assert.Equal(size * 1.1f, rect.sizeDelta);
            Wheel(-1f);
            Assert.Equal(size * 1.1f * 0.9f, rect.sizeDelta);
            // The scroll content's height follows the picture's height.
            Assert.Equal(rect.sizeDelta.y, ((RectTransform)rect.parent).sizeDelta.y);

            // Escape is held for one frame and then released. Leaving full screen puts the picture
            // back at its size from before the zoom.
            UnityEngine.Input.SetKey(KeyCode.Escape, true);
            EngineLoop.RunFrame();
            UnityEngine.Input.SetKey(KeyCode.Escape, false);
            EngineLoop.RunFrame();
            Assert.Equal(size, rect.sizeDelta);
        }

        private static void Wheel(float turn)
        {
            // The scroll delta lasts for one frame and is cleared for the next, so each call
            // counts as exactly one wheel step.
            UnityEngine.Input.mouseScrollDelta = new Vector2(0f, turn);
            EngineLoop.RunFrame();
            UnityEngine.Input.mouseScrollDelta = Vector2.zero;
            EngineLoop.RunFrame();
        }

        [Fact]
        public void Video_TheTimeSliderFollowsThePlay_PressedItHoldsTheVideo_ReleasedItGoesOnFromThere()
        {
            string clip = media.Put("tour.mp4", new byte[] { 0, 0, 0, 24 });
            JoinMeeting();
            AddAnnotatedModel(("Screen", Annotation("RENDABEX_Video", "Server", clip, "autostart:start")));
            var video = Panel<RENDABEX_Video>("Screen");
            VideoPlayer player = video.getVideoSource();
            player.SetUrlMedia(60, 1280, 720);
            // The wait also covers loading, so the time slider has its maximum by the next line.
            Assert.True(EngineLoop.RunUntil(() => player.isPlaying && !video.VideoControls.videoStillLoading, 5));
            Slider time = video.VideoControls.GetVideoTimeSlider();
            Assert.Equal(60f, time.maxValue);
            video.VideoControls.SecondsTo();
            EngineLoop.RunFrame();
            // One frame after the jump, the slider shows 5 s.
            Assert.Equal(5f, time.value);

            // Pressing the slider pauses the video. While it is held, the value set by hand is not
            // overwritten by the playing time.
            ExecuteEvents.Execute(time.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            Assert.False(player.isPlaying);
            time.value = 42f;
            EngineLoop.RunFrame();
            Assert.Equal(42f, time.value);
            // Releasing the slider seeks to its value of 42 s and resumes playback.
            ExecuteEvents.Execute(time.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            Assert.Equal(42, player.time);
            Assert.True(player.isPlaying);
        }

        [Fact]
        public void Document_DownloadedWithProgress_ThenOpened()
        {
            byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4 manual");
            string file = media.Put("manual.pdf", pdf, 400);
            string preview = media.Put("manual.png", Png(30, 40));
            JoinMeeting();
            // The reference is the document's URL followed by its preview image, which the panel
            // shows first.
            AddAnnotatedModel(("Manual", Annotation("RENDABEX_Document", "Server", file + ";" + preview)));
            var document = Panel<RENDABEX_Document>("Manual");
            Assert.True(EngineLoop.RunUntil(() => document.GetComponentInChildren<RawImage>().texture != null, 5));

            // CanvasUpdate with the panel's DownloadFile opens a progress dialog while the
            // download runs.
            document.objRange.GetComponent<RENDABEXOpenDocument>().CanvasUpdate(document.DownloadFile);
            EngineLoop.RunFrame();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>());
            string path = Application.temporaryCachePath + "/manual.pdf";
            // The file is saved under temporaryCachePath with its name from the URL and then
            // opened by that path. The saved bytes equal the served ones, and the progress dialog
            // is gone one frame later.
            Assert.True(EngineLoop.RunUntil(() => Application.OpenedURLs.Contains(path), 5));
            Assert.Equal(pdf, File.ReadAllBytes(path));
            EngineLoop.RunFrame();
            Assert.Null(UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>());
        }

        [Fact]
        public void Document_ThatCannotBeDownloaded_TheProgressCloses()
        {
            string preview = media.Put("manual.png", Png(30, 40));
            JoinMeeting();
            // Nothing is served under missing.pdf.
            AddAnnotatedModel(("Manual", Annotation("RENDABEX_Document", "Server", media.Url + "missing.pdf;" + preview)));
            var document = Panel<RENDABEX_Document>("Manual");
            Assert.True(EngineLoop.RunUntil(() => document.GetComponentInChildren<RawImage>().texture != null, 5));

            document.objRange.GetComponent<RENDABEXOpenDocument>().CanvasUpdate(document.DownloadFile);
            EngineLoop.RunFrame();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>());
            // media.Count shows the download was tried once. The progress dialog still closes, and
            // the cursor is locked again.
            Assert.True(EngineLoop.RunUntil(() => media.Count("missing.pdf") == 1 && UnityEngine.Object.FindObjectOfType<RENDABEXProgressBarDialog>() == null, 5));
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        #endregion

        #region Show, hide, full screen and range

        [Fact]
        public void ShowAndHide_ByItsButton_AndAllAtOnce()
        {
            JoinMeeting();
            AddAnnotatedModel(("Pump", Annotation("RENDABEX_Scrollable_Text", "Local", "Pump")), ("Valve", Annotation("RENDABEX_Header_Text", "Local", "Valve")));
            var first = Panel<RENDABEX_Scrollable_Text>("Pump");
            var second = Panel<RENDABEX_Header_Text>("Valve");
            // The show/hide button sits on its own ToggleCanvas, apart from the panel's canvas
            // that it hides.
            Button toggle = first.transform.Find("ToggleCanvas/ToggleButton").GetComponent<Button>();
            EngineLoop.RunFrame();

            // Hiding clears IsEnabled and interactability at once. It then fades alpha to 0 before
            // deactivating the canvas, and the other panel is left as it was.
            Click(toggle);
            Assert.False(first.IsEnabled);
            Assert.False(first.CanvasGroup.interactable);
            Assert.True(EngineLoop.RunUntil(() => !first.Canvas.gameObject.activeSelf, 2));
            Assert.Equal(0f, first.CanvasGroup.alpha);
            Assert.True(second.Canvas.gameObject.activeSelf);

            // Showing reactivates the canvas at once. It fades back to alpha 1, and interaction
            // returns only after that.
            Click(toggle);
            Assert.True(first.Canvas.gameObject.activeSelf);
            Assert.True(EngineLoop.RunUntil(() => first.CanvasGroup.alpha == 1f && first.CanvasGroup.interactable, 2));

            // HideAllComponents hides every panel. Three BaseComponents remain afterwards, the two
            // panels and Pump's default signal, so hiding does not destroy any of them.
            XR_AnnotationManager.HideAllComponents();
            Assert.True(EngineLoop.RunUntil(() => model.GetComponentsInChildren<BaseComponent>().All(p => !p.Canvas.gameObject.activeSelf), 2));
            Assert.Equal(3, model.GetComponentsInChildren<BaseComponent>().Length);
        }

        [Fact]
        public void FullScreen_AndBackWithEscape()
        {
            JoinMeeting();
            AddAnnotatedModel(("Pump", Annotation("RENDABEX_Scrollable_Text", "Local", "Pump")));
            var panel = Panel<RENDABEX_Scrollable_Text>("Pump");
            EngineLoop.RunFrame();
            Canvas canvas = panel.Canvas;
            // The world position and scale from before full screen, which Escape must restore.
            Vector3 position = canvas.transform.position, scale = canvas.transform.localScale;
            Player input = ReInput.players.GetPlayer(0);
            // Tells whether the Rewired map rule set with this tag is enabled for player 0.
            bool RuleSet(string tag) => input.controllers.maps.mapEnabler.ruleSets.Find(r => r.tag == tag).enabled;

            // Full screen moves the canvas under the scene root as an overlay at unit scale with
            // sorting order 200. It switches input to the UI rule set and shows the cursor.
            panel.objRange.GetComponent<RENDABEXWorldToScreenCanvas>().CanvasSpace();
            Assert.Equal(RenderMode.ScreenSpaceOverlay, canvas.renderMode);
            Assert.Same(panel.transform.root, canvas.transform.parent);
            Assert.Equal(Vector3.one, canvas.transform.localScale);
            Assert.Equal(200, canvas.sortingOrder);
            Assert.True(RuleSet("UI"));
            Assert.False(RuleSet("GAME"));
            Assert.True(Cursor.visible);

            // Escape returns the canvas to world space under the panel, at its old position and
            // scale with sorting order 100. It restores the GAME rule set and locks the cursor.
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

        [Fact]
        public void Range_OnlyNearItsPart_ThePlayerInsideGetsTheInteractionOverlay()
        {
            string picture = media.Put("a.png", Png(40, 30));
            JoinMeeting();
            AddAnnotatedModel(("Screen", Annotation("RENDABEX_Image", "Server", picture)));
            var image = Panel<RENDABEX_Image>("Screen");
            Assert.True(EngineLoop.RunUntil(() => image.GetComponentInChildren<RawImage>().texture != null, 5));

            // The range lies around the part only: the canvas is as large as its part in the world.
            Vector3 part = Part("Screen").transform.position;
            // The bounds of objRange contain the part's centre but not points 4 m off along x or
            // z.
            Bounds range = image.objRange.bounds;
            Assert.True(range.Contains(part));
            Assert.False(range.Contains(part + new Vector3(4f, 0f, 0f)));
            Assert.False(range.Contains(part + new Vector3(0f, 0f, 4f)));
            // 1600 canvas units times the canvas's world scale give the part's 1.6 m, to 3
            // decimals.
            Assert.Equal(1.6f, image.CanvasRectTransform.sizeDelta.x * image.Canvas.transform.lossyScale.x, 3);

            // The local player walks up to the part and away again.
            GameObject player = Manager.localPlayer.gameObject;
            // With the player at the part's centre, the interaction overlay is instantiated. Six
            // metres away along x, it is removed.
            player.transform.position = part;
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("InteractionCanvas(Clone)") != null, 2));
            player.transform.position = part + new Vector3(6f, 0f, 0f);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("InteractionCanvas(Clone)") == null, 2));
        }

        #endregion

        #region Presenter

        [Fact]
        public void Presenter_ImagePagedForwardAndBack_VideoPositionAndPlayState_ComeBackThroughTheServer()
        {
            string a = media.Put("a.png", Png(40, 30)), b = media.Put("b.png", Png(50, 30));
            string clip = media.Put("tour.mp4", new byte[] { 0, 0, 0, 24 });
            // Joins with presenter as the default role. The wait is longer because the role must
            // come from the server, and Server.Output is shown if it never does.
            JoinMeeting("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"defaultRole\": \"presenter\" }");
            Assert.True(EngineLoop.RunUntil(() => RENDABEXUserRightsManager.Instance.Presenter, 20), Server.Output);
            // The loader spawns the networked state of a presenter's panel before the panel.
            AddAnnotatedModel(("Screen", Annotation("RENDABEX_Image", "Server", a + ";" + b, "presenter:true", signal: "nosignal")),
                ("Wall", Annotation("RENDABEX_Video", "Server", clip, "presenter:true", signal: "nosignal")));
            var video = Panel<RENDABEX_Video>("Wall");
            VideoPlayer player = video.getVideoSource();
            player.SetUrlMedia(60, 1280, 720);

            var image = Panel<RENDABEX_Image>("Screen");
            RawImage shown = image.GetComponentInChildren<RawImage>();
            Assert.True(EngineLoop.RunUntil(() => shown.texture != null && shown.texture.width == 40, 20));
            // Next does not change the picture at once. The page goes to the server and comes
            // back, and only then does b show and annotationObj.information hold page 1.
            Click(PageButton(image, "Next"));
            Assert.Equal(40, shown.texture.width);
            Assert.True(EngineLoop.RunUntil(() => shown.texture.width == 50, 10));
            Assert.Equal(1f, image.annotationObj.information);
            Click(PageButton(image, "Previous"));
            Assert.True(EngineLoop.RunUntil(() => shown.texture.width == 40, 10));
            Assert.Equal(0f, image.annotationObj.information);

            // Waits until the video's networked state exists and the player is paused.
            Assert.True(EngineLoop.RunUntil(() => video.annotationObj != null && player.isPaused, 20));
            EngineLoop.RunFor(0.1f);
            // Play also waits for the server round trip before the video plays.
            video.VideoControls.Play();
            Assert.False(player.isPlaying);
            Assert.True(EngineLoop.RunUntil(() => player.isPlaying, 10));
            EngineLoop.RunFor(0.1f);
            // SecondsTo adds 5 s to the 0.1 s already played, and the new time of 5.1 comes back
            // through the server.
            video.VideoControls.SecondsTo();
            Assert.True(EngineLoop.RunUntil(() => Math.Abs(player.time - 5.1) < 0.01 && player.isPlaying, 10));
            EngineLoop.RunFor(0.1f);
            // Once paused, the time stays at 5.1, and the networked information holds it negated
            // as -5.1.
            video.VideoControls.PlayPause();
            Assert.True(EngineLoop.RunUntil(() => !player.isPlaying, 10));
            Assert.Equal(5.1, player.time, 2);
            Assert.Equal(-5.1f, video.annotationObj.information, 2);
        }

        #endregion
    }
}
