/*
 * Tests that drive a whole meeting: each test starts the service and the dedicated server, joins
 * as a client, then adds models or bundles through the service's REST interface and runs the
 * engine loop until this client shows them. A local media server serves the model and bundle bytes
 * and counts the requests for each path, and the tests use those counts to tell a download from a
 * cache hit. Tests that write mapping or path files first make DataRoot the current directory.
 * Dispose restores that directory and clears the registered Resources, so neither carries over
 * into the next test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PathCreation.FollowPath;
using RENDABEX.i4MEETING.Crypto;
using RENDABEX.i4MEETING.FeedbackArea;
using RENDABEX.i4MEETING.Network.Loader;
using RENDABEX.i4MEETING.Network.Placeholder;
using RENDABEX.Trilib.Helper;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Models and asset bundles that the meeting service adds to a meeting, their cache, the
    /// placeholders, and what a model's metadata and mapping files do to its parts. The models are
    /// small glTF files (GlbModel) that the operator adds at the service.
    /// </summary>
    public class ModelTests : MeetingTest
    {
        /// <summary>
        /// Unit size given to each glTF part built by GlbModel.
        /// </summary>
        private static readonly Vector3 Box = Vector3.one;
        /// <summary>
        /// Serves the files the service's asset entries point at. Each test instance gets its own,
        /// and it is disposed after the processes are stopped.
        /// </summary>
        private readonly MediaServer files = new MediaServer();
        /// <summary>
        /// Captured at construction because some tests switch the current directory to DataRoot so
        /// that relative file names resolve there.
        /// </summary>
        private readonly string workingDirectory = Directory.GetCurrentDirectory();

        /// <summary>
        /// Restores the directory first. base.Dispose stops the server and the service before the
        /// media server goes away, and Resources.Clear drops the registrations made by the mapping
        /// test.
        /// </summary>
        public override void Dispose()
        {
            Directory.SetCurrentDirectory(workingDirectory);
            base.Dispose();
            files.Dispose();
            Resources.Clear();
        }

        #region Helpers

        /// <summary>The meeting's bundle list: one asset bundle (served here) holding these assets under assets/resources/.</summary>
        private string BundlesJson(params (string file, UnityEngine.Object asset)[] assets)
        {
            // The bytes only need to be distinct: the fresh Guid makes every call register a new
            // bundle, so each call replaces AssetResources with a new reference.
            byte[] bundle = Encoding.ASCII.GetBytes("UnityFS bundle " + Guid.NewGuid());
            AssetBundle content = AssetBundle.Register(bundle, "resources");
            foreach (var (file, asset) in assets)
            {
                // Each asset goes under assets/resources/, so "machine.prefab" is stored as
                // "assets/resources/machine.prefab" and is later looked up as "machine".
                content.AddAsset("assets/resources/" + file, asset);
            }
            // Two presigned paths are listed, but only the second is put on the media server. The
            // bundle test asserts zero requests for the first, so this client must pick the second
            // entry. "?sig=1" is appended after the URL that Put returns.
            return "\"assetBundles\": [ { \"id\": \"B1\", \"mode\": 2, \"stgPreSgnPath\": [ \""
                + files.Url + "bundles/android.asb?sig=1\", \"" + files.Put("bundles/win.asb", bundle) + "?sig=1\" ] } ]";
        }

        /// <summary>A meeting with such a bundle, once this client has loaded it.</summary>
        private void JoinMeetingWithBundle(params (string file, UnityEngine.Object asset)[] assets)
        {
            // Loading is detected by a change of reference, not of contents, so the current bundle
            // is kept for comparison.
            AssetBundle before = RENDABEXResources.AssetResources;
            JoinMeeting("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, " + BundlesJson(assets) + " }");
            Assert.True(EngineLoop.RunUntil(() => !ReferenceEquals(RENDABEXResources.AssetResources, before), 20), Server.Output);
        }

        /// <summary>
        /// Every loader in the scene, including loaders whose model has not arrived yet.
        /// </summary>
        private static RENDABEXNetworkLoadModel[] Loaders => UnityEngine.Object.FindObjectsOfType<RENDABEXNetworkLoadModel>();

        /// <summary>
        /// A loader is taken as loaded when its name matches the asset's name and its AssetID is
        /// positive. Gives null when there is none.
        /// </summary>
        private static RENDABEXNetworkLoadModel Loaded(string name) => Loaders.FirstOrDefault(l => l.name == name && l.AssetID > 0);

        /// <summary>
        /// Searches the model itself and all its descendants and returns the first exact name
        /// match, or null.
        /// </summary>
        private static GameObject Find(GameObject model, string name) => model.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;

        /// <summary>
        /// Tolerance of 0.01. Also used on Euler angles, where it compares degrees.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

        #endregion

        #region Assets from the service

        [Fact]
        public void ServiceAsset_EveryClientLoadsItsPartsAtItsPose_MovesReloadsOnANewChecksumAndGoes()
        {
            // One part, "Pump", one unit along x inside the model, carrying one metadata pair.
            byte[] model = new GlbModel().Part("Pump", new Vector3(1, 0, 0), Box, ("Maker", "ACME")).Bytes;
            string url = files.Put("models/hall.glb", model);
            JoinMeeting();
            using ChildProcess other = ChildProcess.Start(ChildProcess.ProgramPath("Host", "Host.dll"),
                "--url \"i4meeting://join?meetingid=DEMO&username=Ann&webservice=127.0.0.1&autologin=true\"", Path.Combine(DataRoot, "other"));
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Ann"), 30), other.Output);

            Call("POST", "meeting/DEMO/asset", AssetJson(1, "hall.glb", url, "A", "1,2,3", "0,90,0", "2,2,2"));
            // This client keeps the model in a .csgmodel file and the checksum it was loaded with
            // in a matching .csgjson file.
            string cache = Path.Combine(Application.temporaryCachePath, "hall.glb.csgmodel");
            string otherCache = Path.Combine(DataRoot, "other", "Cache", "hall.glb.csgjson");
            // Gives "" for a missing file, so the polls below can run before the file is written
            // without throwing.
            static string Read(string file) => File.Exists(file) ? File.ReadAllText(file) : "";
            string CachedJson() => Read(Path.ChangeExtension(cache, ".csgjson"));
            Assert.True(EngineLoop.RunUntil(() => Loaded("hall.glb") != null && File.Exists(cache) && CachedJson().Contains("\"A\""), 20), Server.Output);
            Transform loader = Loaded("hall.glb").transform;
            Assert.True(EngineLoop.RunUntil(() => Near(loader.position, new Vector3(1, 2, 3)), 5));
            Assert.True(Near(loader.rotation.eulerAngles, new Vector3(0, 90, 0)));
            Assert.True(Near(loader.localScale, new Vector3(2, 2, 2)));
            // The part upright where the pose puts it, with its metadata for the info tool.
            GameObject pump = Find(loader.gameObject, "Pump");
            // The pose applied to Pump: (1,0,0) turned 90° about y gives (0,0,-1), scaling by 2
            // gives (0,0,-2), and adding the position (1,2,3) gives (1,2,1).
            Assert.True(Near(pump.transform.position, new Vector3(1, 2, 1)));
            Assert.True(Near(pump.transform.up, Vector3.up));
            Assert.Equal(new Dictionary<string, string> { ["Maker"] = "ACME" }, pump.MetaDataAsDictionaryFromGameObject());
            // The cache holds encrypted bytes. The next line shows they decrypt back to exactly
            // the served file.
            Assert.NotEqual(model, File.ReadAllBytes(cache));
            Assert.Equal(model, RENDABEXCryptData.AESDecryption(File.ReadAllBytes(cache)));
            Assert.True(WaitFor(() => Read(otherCache).Contains("\"A\""), 20), other.Output);
            // One download per client: this test and the other process.
            Assert.Equal(2, files.Count("models/hall.glb"));

            // Moved: the same content at a new pose, nothing downloaded again.
            Call("PUT", "meeting/DEMO/asset/1", AssetJson(1, "hall.glb", url, "A", "4,0,0", "0,0,0", "1,1,1"));
            Assert.True(EngineLoop.RunUntil(() => Near(loader.position, new Vector3(4, 0, 0)) && Near(loader.localScale, Vector3.one), 10));
            // A pose change alone keeps the count at 2, so nothing was fetched again.
            Assert.Equal(2, files.Count("models/hall.glb"));

            // New content: a new checksum loads it again on every client, and the cache follows.
            files.Put("models/hall.glb", new GlbModel().Part("Valve", new Vector3(0, 0, 2), Box).Bytes);
            // Same URL and id, new checksum "B". Both clients fetch again, which takes the count
            // from 2 to 4.
            Call("PUT", "meeting/DEMO/asset/1", AssetJson(1, "hall.glb", url, "B", "4,0,0"));
            Assert.True(EngineLoop.RunUntil(() => files.Count("models/hall.glb") == 4 && CachedJson().Contains("\"B\""), 20));
            // A destroyed Unity object compares equal to null, so the old loader must be gone and
            // a new one loaded in its place.
            Assert.True(EngineLoop.RunUntil(() => loader == null && Loaded("hall.glb") != null && Read(otherCache).Contains("\"B\""), 10));
            // Valve's (0,0,2) plus the position (4,0,0), with the default rotation and scale,
            // gives (4,0,2).
            Assert.True(Near(Find(Loaded("hall.glb").gameObject, "Valve").transform.position, new Vector3(4, 0, 2)));
            Assert.Null(Find(Loaded("hall.glb").gameObject, "Pump"));

            // Removed on every client; added again, it comes from the cache.
            Call("DELETE", "meeting/DEMO/asset/1");
            // Deleting the asset removes the loader itself, not just its model.
            Assert.True(EngineLoop.RunUntil(() => Loaders.Length == 0, 10));
            Call("POST", "meeting/DEMO/asset", AssetJson(1, "hall.glb", url, "B", "0,0,0"));
            Assert.True(EngineLoop.RunUntil(() => Loaded("hall.glb") != null, 10));
            // Gives a late download time to show up in the count. The count staying at 4 proves
            // the model came from the cache.
            EngineLoop.RunFor(1);
            Assert.Equal(4, files.Count("models/hall.glb"));
            Assert.NotNull(Find(Loaded("hall.glb").gameObject, "Valve"));
        }

        [Fact]
        public void ServiceAsset_FailedDownload_ShowsTheErrorToast()
        {
            JoinMeeting();
            // The URL points at a file that was never put, so the download fails.
            Call("POST", "meeting/DEMO/asset", AssetJson(1, "missing.glb", files.Url + "models/missing.glb", "A", "0,0,0"));
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RENDABEXFeedbackArea>()
                .SelectMany(a => a.GetComponentsInChildren<TextMeshProUGUI>()).Any(t => t.text.Contains("Connection Error")), 20));
            // Exactly one request had reached the media server when the toast appeared, and no
            // cache file was written for the failed file.
            Assert.Equal(1, files.Count("models/missing.glb"));
            Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "missing.glb.csgmodel")));
        }

        [Fact]
        public void Placeholder_UrlHashN_ResolvesToAssetN_AndFollowsItsChange()
        {
            JoinMeeting();
            // The test expects asset id 22005 to appear as placeholder 5.
            Call("POST", "meeting/DEMO/asset", AssetJson(22005, "intro.mp4", "http://127.0.0.1/media/intro.mp4", "A", "0,0,0"));
            int updates = 0;
            RENDABEX.i4MEETING.Globals.AssetUpdate onUpdate = () => updates++;
            // The event is static, so the handler is removed in finally; otherwise it would
            // outlive this test.
            RENDABEXPlaceholderHelper.AssetInfoUpdate += onUpdate;
            try
            {
                Assert.True(EngineLoop.RunUntil(() => updates > 0, 20), Server.Output);
                Assert.Equal("Placholder_5", Loaders.Single().name);
                Assert.Equal("poster.png;http://127.0.0.1/media/intro.mp4;", RENDABEXPlaceholderHelper.getURLorPlaceholderURL("poster.png;URL#5;URL#9"));
                Assert.True(RENDABEXPlaceholderHelper.TryGetPlaceholderName("URL#5", out string name));
                Assert.Equal("intro.mp4", name);
                Assert.False(RENDABEXPlaceholderHelper.TryGetPlaceholderName("URL#9", out _));

                // Same id with a new name and URL: the placeholder resolves to the new URL without
                // being registered again.
                Call("PUT", "meeting/DEMO/asset/22005", AssetJson(22005, "outro.mp4", "http://127.0.0.1/media/outro.mp4", "A", "0,0,0"));
                Assert.True(EngineLoop.RunUntil(() => RENDABEXPlaceholderHelper.getURLorPlaceholderURL("URL#5") == "http://127.0.0.1/media/outro.mp4", 10));
            }
            finally
            {
                RENDABEXPlaceholderHelper.AssetInfoUpdate -= onUpdate;
            }
        }

        #endregion

        #region Asset bundle

        [Fact]
        public void AssetBundle_ForThisPlatform_ItsPrefabsMaterialsAndTexturesFoundByName()
        {
            GameObject machine = EngineLoop.NewPrefab("Machine");
            var steel = new Material(Shader.Find("Standard")) { name = "Steel" };
            var logo = new Texture2D(2, 2) { name = "Logo" };
            JoinMeetingWithBundle(("machine.prefab", machine), ("steel.mat", steel), ("texturen/logo.png", logo));
            // Looked up without folder or extension; the logo below shows that a stored
            // "texturen/logo.png" is also found as "Texturen/logo".
            Assert.Same(machine, RENDABEXResources.GetGameObjectFromResources("machine"));
            Assert.Same(steel, RENDABEXResources.GetMaterialFromResources("steel"));
            Assert.Same(logo, RENDABEXResources.GetTextureFromResources("Texturen/logo"));
            Assert.Equal(0, files.Count("bundles/android.asb"));
        }

        #endregion

        #region What a model's mapping files and metadata do to its parts

        /// <summary>
        /// Builds one ObjectMapping row and pads it to exactly ten parameters. Row("obj", "WALL_B",
        /// "blue", "color") gives "val;obj;WALL_B;blue;color;;;;;;;;;;". More than ten parameters
        /// makes the Repeat count negative, and Enumerable.Repeat then throws.
        /// </summary>
        private static string Row(string type, string pattern, string prefab, string command, params string[] parameters)
            => string.Join(";", new[] { "val", type, pattern, prefab, command }.Concat(parameters).Concat(Enumerable.Repeat("", 10 - parameters.Length)));

        /// <summary>A prefab of the bundle: the children at these paths with a renderer each.</summary>
        private static GameObject Template(string name, params string[] children)
        {
            // Each path segment is reused when it already exists, so "leaf/doorleaf" and
            // "leaf/hinge" share one "leaf". Only the last segment of each path gets a renderer
            // with its own new material.
            GameObject go = EngineLoop.NewPrefab(name);
            foreach (string path in children)
            {
                Transform parent = go.transform;
                foreach (string part in path.Split('/'))
                {
                    parent = parent.Find(part) ?? Host.Scenes.Child(parent, part).transform;
                }
                parent.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            }
            return go;
        }

        [Fact]
        public void MapObjects_ByTheCommonAndTheModelsCsv_LightReplaceMaterialTextureColourRemove_AndTheTextureMarker()
        {
            Directory.CreateDirectory(DataRoot);
            // The mapping files below are written with relative names, so they land in DataRoot:
            // VirtualFactory.csv holds the common rules and hall.csv those for hall.glb.
            Directory.SetCurrentDirectory(DataRoot);
            var brick = new Material(Shader.Find("Standard")) { name = "brick" };
            var parquet = new Texture2D(4, 4) { name = "parquet" };
            var logo = new Texture2D(2, 2) { name = "logo" };
            GameObject bush = EngineLoop.NewPrefab("Bush");
            // Registered under the names the rows' prefab column and the markers use.
            Resources.Register("brick", brick);
            Resources.Register("Texturen/parquet", parquet);
            Resources.Register("Texturen/logo", logo);
            Resources.Register("bush", bush);
            File.WriteAllLines("VirtualFactory.csv", new[]
            {
                "table;ObjectMapping",
                "# val;type;pattern;prefab;command;p1..p10",
                Row("grp", "*LIGHT*", "Light", "create", "Point", "255", "200", "100", "0", "0", "2", "0", "0", "0"),
                Row("grp", "*WALL*", "brick", "material", "2", "4", ""),
                Row("obj", "WALL_B", "blue", "color"),
                Row("obj", "Glass", "mesh_collider", "remove"),
            });
            File.WriteAllLines("hall.csv", new[]
            {
                "table;ObjectMapping",
                Row("obj", "BUSH_?", "bush", "replace", "0", "0", "0", "45", "2"),
                Row("obj", "FLOOR_1", "parquet", "texture"),
                Row("obj", "Pipe*", "rgb", "color", "1", "0.5", "0"),
            });
            JoinMeeting();
            // Every part's name or metadata is matched by one of the rules above.
            GameObject model = AddModel(files, "hall.glb", new GlbModel()
                .Part("CEILING_LIGHTS/Lamp", new Vector3(0, 3, 0), Box)
                .Part("WALL_A", Vector3.zero, Box).Part("WALL_B", Vector3.zero, Box)
                .Part("BUSH_1", new Vector3(5, 0, 1), Box)
                .Part("FLOOR_1", Vector3.zero, Box).Part("Pipe_12", Vector3.zero, Box).Part("Glass", Vector3.zero, Box)
                .Part("Poster", Vector3.zero, Box, ("ANAME", "Poster#VFT#logo"))
                .Part("Crate", Vector3.zero, Box, ("ANAME", "Crate#VFM#steel"), ("VF_MATERIAL", "BRICK"))
                .Part("Cart", Vector3.zero, Box, ("VFOBJMAP", "VF_BEHAVIOR;DEFAULT;Cart;BEHAVIOR;VF_SLOW"), ("VF_BEHAVIOR", "VF_FAST"))
                .Part("Trolley", Vector3.zero, Box, ("VFOBJMAP", "VF_BEHAVIOR;DEFAULT;Trolley;BEHAVIOR"))
                .Part("Sign_7", Vector3.zero, Box, ("VF_ROTATE", "30")).Bytes);
            Material Shown(string part) => Find(model, part).GetComponent<MeshRenderer>().sharedMaterial;

            Light light = Find(model, "Lamp").GetComponentInChildren<Light>();
            Assert.Equal(LightType.Point, light.type);
            // The seventh light parameter is "2", and the test expects that as the intensity.
            Assert.Equal(2f, light.intensity);
            Assert.StartsWith("brick", Shown("WALL_A").name);
            // The test expects the material parameters 2 and 4 to give a texture scale of 0.5 by
            // 0.25.
            Assert.Equal(new Vector2(0.5f, 0.25f), Shown("WALL_A").mainTextureScale);
            Assert.Equal(Color.blue, Shown("WALL_B").color);
            Assert.False(Find(model, "Glass").GetComponent<MeshCollider>().enabled);
            Assert.Null(Find(model, "BUSH_1"));
            // The row's pattern "BUSH_?" matches BUSH_1. The part is replaced by a copy of the
            // bush prefab placed directly under the root "Hall", with the part's position and the
            // row's turn of 45 and scale of 2.
            Transform newBush = Find(model, "Hall").transform.Cast<Transform>().Single(t => t.name.StartsWith("Bush"));
            Assert.Equal(new Vector3(5, 0, 1), newBush.position);
            Assert.Equal(45f, newBush.eulerAngles.y, 2);
            Assert.Equal(new Vector3(2, 2, 2), newBush.localScale);
            Assert.Same(parquet, Shown("FLOOR_1").mainTexture);
            // The rgb row's 1, 0.5 and 0 become the colour, with alpha 1.
            Assert.Equal(new Color(1f, 0.5f, 0f, 1f), Shown("Pipe_12").color);
            Assert.Same(logo, Shown("Poster").mainTexture);
            // A setting given by a marker and by its own key: the key after it wins, the parts after it are still mapped.
            Assert.StartsWith("brick", Shown("Crate").name);
            // VF_ROTATE turns the part about its local y by 30°.
            Assert.Equal(30f, Find(model, "Sign_7").transform.localEulerAngles.y, 2);

            // A bundle added later maps the loaded models again: the part keeps its turn.
            AssetBundle before = RENDABEXResources.AssetResources;
            // A PUT with an empty bundle list still makes a new bundle. Afterwards the angle must
            // still be 30, not 60, so the turn is not applied a second time.
            Call("PUT", "meeting/DEMO", "{ " + BundlesJson() + " }");
            Assert.True(EngineLoop.RunUntil(() => !ReferenceEquals(RENDABEXResources.AssetResources, before), 20), Server.Output);
            Assert.Equal(30f, Find(model, "Sign_7").transform.localEulerAngles.y, 2);
        }

        [Theory]
        [InlineData("door_single", "1;2010;1010;50;240;10;30;0;0;5")]
        [InlineData("rolling_gate", "0;2000;2000;30;150;0")]
        public void DoorOrGate_FromMetadata_OpensWhenAPlayerEnters_ClosesWhenItLeaves(string prefab, string parameters)
        {
            // Each template has the child paths its prefab's behaviour looks up, and the root
            // trigger collider lets a player be detected in the doorway.
            GameObject template = prefab == "door_single"
                ? Template(prefab, "leaf/doorleaf", "leaf/hinge", "frame/frame_left", "frame/frame_right", "frame/frame_upper")
                : Template(prefab, "gate/rolling_gate", "frame/frame_left", "frame/frame_right", "frame/shutter_box");
            template.AddComponent<BoxCollider>().isTrigger = true;
            JoinMeetingWithBundle((prefab + ".prefab", template));
            // The part names the prefab both by ANAME marker and by VF_PREFAB. VFP000 gives the
            // count of parameter keys and VFP001 the row of parameters.
            GameObject model = AddModel(files, "hall.glb", new GlbModel()
                .Part("Entrance", new Vector3(3, 0, 2), 30f, new Vector3(1, 2, 0.1f), ("ANAME", "Entrance#VFP#" + prefab), ("VF_PREFAB", prefab.ToUpper()), ("VFP000", "1"), ("VFP001", parameters)).Bytes);

            Assert.Null(Find(model, "Entrance"));
            // Unity names an instantiated copy after its prefab with "(Clone)" appended.
            GameObject door = Find(model, prefab + "(Clone)");
            Assert.Equal(new Vector3(3, 0, 2), door.transform.position);
            Assert.Equal(30f, door.transform.eulerAngles.y, 2);
            // Openness from 0 to 1. For a door it is the leaf's angle over 90°. For a gate it is 1
            // minus the gate's y-scale over 2, so a scale of 2 reads as closed and a scale of 1
            // reads as 0.5.
            float Opening() => prefab == "door_single"
                ? Quaternion.Angle(Quaternion.identity, door.transform.Find("leaf").localRotation) / 90f
                : 1f - door.transform.Find("gate/rolling_gate").localScale.y / 2f;
            Assert.Equal(0f, Opening(), 2);

            // The local player stands in the door, then walks away.
            GameObject player = Manager.localPlayer.gameObject;
            player.transform.position = door.transform.position;
            Assert.True(EngineLoop.RunUntil(() => Opening() > 0.98f, 5));
            // Seven units from the door at (3,0,2).
            player.transform.position = new Vector3(10, 0, 2);
            Assert.True(EngineLoop.RunUntil(() => Opening() < 0.02f, 5));
        }

        [Fact]
        public void SlidingDoor_FromAOneMaterialPart_SlidesOpen_AndBackFromWhereItIsWhenThePlayerTurnsBack()
        {
            GameObject template = Template("door_slide_single", "leaf/frame_left", "leaf/frame_right", "leaf/frame_upper", "leaf/inlet", "rail");
            template.AddComponent<BoxCollider>().isTrigger = true;
            JoinMeetingWithBundle(("door_slide_single.prefab", template));
            // The sliding door is named only by VF_PREFAB, with no ANAME marker.
            GameObject model = AddModel(files, "hall.glb", new GlbModel()
                .Part("Entrance", new Vector3(3, 0, 2), new Vector3(1, 2, 0.1f), ("VF_PREFAB", "DOOR_SLIDE_SINGLE"), ("VFP000", "1"), ("VFP001", "1;1000;2000;50;445;445;405;125;250;7")).Bytes);

            Assert.Null(Find(model, "Entrance"));
            Transform leaf = Find(model, "door_slide_single(Clone)").transform.Find("leaf");
            GameObject player = Manager.localPlayer.gameObject;
            player.transform.position = leaf.parent.position;
            // Opening slides the leaf along its local x.
            Assert.True(EngineLoop.RunUntil(() => leaf.localPosition.x > 0.3f, 5));
            float x = leaf.localPosition.x;
            player.transform.position = new Vector3(10, 0, 2);
            // One frame after the player leaves: the next line asserts the leaf has not opened
            // further and has moved back by at most 0.5, so it closes from wherever it stopped.
            EngineLoop.RunFrame();
            Assert.InRange(leaf.localPosition.x, x - 0.5f, x);
            // Closed means exactly 0.
            Assert.True(EngineLoop.RunUntil(() => leaf.localPosition.x == 0f, 5));
        }

        [Fact]
        public void Parts_OnAMobile_EachHidesBeyondItsOwnDistance_TheRootHandsItOnWithoutAnError()
        {
            // Sets a mobile platform. Exceptions logged while the model loads are collected below
            // and must stay none.
            Application.platform = RuntimePlatform.Android;
            var errors = new List<string>();
            Action<string, string, LogType> onLog = (message, stack, type) => { if (type == LogType.Exception) errors.Add(message + stack); };
            Application.logMessageReceived += onLog;
            try
            {
                JoinMeeting();
                GameObject model = AddModel(files, "hall.glb", new GlbModel()
                    .Part("WALL_A", Vector3.zero, Box).Part("WALL_B", new Vector3(0, 0, 6000), Box).Bytes);
                EngineLoop.RunFor(0.1f);

                // The test expects no distance check on the model's root. Each part is checked for
                // itself, so the near wall stays visible and the far wall is hidden.
                Assert.Null(model.GetComponent<RENDABEXCheckDistance>());
                Assert.True(Find(model, "WALL_A").GetComponent<MeshRenderer>().enabled);
                Assert.False(Find(model, "WALL_B").GetComponent<MeshRenderer>().enabled);
                Assert.Empty(errors);
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void Parts_MoveAlongTheBezierPathOfAFile_OrOfTheirMetadata()
        {
            Directory.CreateDirectory(DataRoot);
            Directory.SetCurrentDirectory(DataRoot);
            // The path file holds twelve numbers; a part names it in VF_BEZIER and it is read from
            // the current directory.
            File.WriteAllText("lift.txt", "0 0 0 0 0 300 0 0 600 0 0 900 -- lift\n");
            JoinMeeting();
            GameObject model = AddModel(files, "hall.glb", new GlbModel()
                .Part("Cage", Vector3.zero, Box, ("VF_BEZIER", "lift.txt"), ("VF_SPEED", "1"))
                .Part("Hoist", Vector3.zero, Box, ("VF_BEZIER", "bMeta:hoist"), ("VF_SPEED", "1"), ("VFB000", "2"), ("VFB001", "0,0,0,0,0,300,"), ("VFB002", "0,0,600,0,0,900")).Bytes);

            Transform[] parts = { Find(model, "Cage").transform, Find(model, "Hoist").transform };
            Assert.All(parts, p => Assert.NotNull(p.GetComponent<FollowBezierPath>()));
            // Part of the way along, each part is between 0.1 and 0.8 high, and the next line
            // shows it has not left the vertical line.
            Assert.True(EngineLoop.RunUntil(() => parts.All(p => p.position.y > 0.1f && p.position.y < 0.8f), 5));
            Assert.All(parts, p => Assert.True(Near(p.position, new Vector3(0, p.position.y, 0))));
            // The test expects the last point's 900 to end at height 0.9.
            Assert.True(EngineLoop.RunUntil(() => parts.All(p => Near(p.position, new Vector3(0, 0.9f, 0))), 5));
            // After a further 0.2 s both parts are still at the end, so the path does not restart.
            EngineLoop.RunFor(0.2f);
            Assert.All(parts, p => Assert.True(Near(p.position, new Vector3(0, 0.9f, 0))));
        }

        #endregion
    }
}
