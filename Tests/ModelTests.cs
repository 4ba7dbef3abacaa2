using System;
using System.IO;
using System.Linq;
using System.Text;
using beldenia.XR_MediaAnnotations;
using ObjMapping;
using PathCreation.FollowPath;
using RENDABEX.i4MEETING.Crypto;
using RENDABEX.i4MEETING.FeedbackArea;
using RENDABEX.i4MEETING.Network.Loader;
using RENDABEX.i4MEETING.Network.Placeholder;
using TMPro;
using TriLib;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Models and asset bundles that the meeting service adds to a meeting, their cache, the
    /// placeholders, and what a model's metadata and mapping files do to its parts.
    /// </summary>
    public class ModelTests : MeetingTest
    {
        private const string Demo = "{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777 }";
        private MediaServer files;

        public override void Dispose()
        {
            base.Dispose();
            files?.Dispose();
            Resources.Clear();
        }

        #region Helpers

        private static string AssetJson(int id, string name, string url, string checksum, string position, string rotation = "0,0,0", string scale = "1,1,1")
        {
            string V(string xyz)
            {
                string[] v = xyz.Split(',');
                return "{ \"x\": " + v[0] + ", \"y\": " + v[1] + ", \"z\": " + v[2] + " }";
            }
            return "{ \"id\": " + id + ", \"name\": \"" + name + "\", \"stgPreSgnPath\": \"" + url + "\", \"stgRelPath\": \"models/" + name
                + "\", \"stgChecksum\": \"" + checksum + "\", \"mode\": 2, \"position\": " + V(position) + ", \"rotation\": " + V(rotation) + ", \"scale\": " + V(scale) + " }";
        }

        /// <summary>A meeting on the dedicated server with this test as a client in it.</summary>
        private void JoinMeeting(string meetingJson = Demo)
        {
            StartMeetingServer(meetingJson);
            JoinAsClient("DEMO", "Bob");
            Assert.True(JoinedWithPlayer(), "No player:\n" + Server.Output);
            // The annotation area's object of the meeting scene, which a loaded model reports to.
            if (XR_AnnotationManager.Instance == null)
            {
                new GameObject("XR_AnnotationManager").AddComponent<XR_AnnotationManager>();
            }
        }

        private static RENDABEXNetworkLoadModel[] Loaders => UnityEngine.Object.FindObjectsOfType<RENDABEXNetworkLoadModel>();

        private static RENDABEXNetworkLoadModel Loaded(string name) => Loaders.FirstOrDefault(l => l.name == name && l.AssetID > 0);

        private static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;

        #endregion

        #region Assets from the service

        [Fact]
        public void ServiceAsset_EveryClientLoadsItAtItsPose_MovesReloadsOnANewChecksumAndGoes()
        {
            files = new MediaServer();
            byte[] model = Encoding.ASCII.GetBytes("Kaydara FBX Binary  hall v1");
            files.Put("models/hall.fbx", model);
            JoinMeeting();
            using ChildProcess other = ChildProcess.Start(ChildProcess.ProgramPath("Host", "Host.dll"),
                "--url \"i4meeting://join?meetingid=DEMO&username=Ann&webservice=127.0.0.1&autologin=true\"", Path.Combine(DataRoot, "other"));
            Assert.True(WaitFor(() => Call("GET", "meeting/DEMO/clients").Contains("Ann"), 30), other.Output);

            string url = files.Url + "models/hall.fbx";
            Call("POST", "meeting/DEMO/asset", AssetJson(1, "hall.fbx", url, "A", "1,2,3", "0,90,0", "2,2,2"));
            string cache = Path.Combine(Application.temporaryCachePath, "hall.fbx.csgmodel");
            string otherCache = Path.Combine(DataRoot, "other", "Cache", "hall.fbx.csgjson");
            static string Read(string file) => File.Exists(file) ? File.ReadAllText(file) : "";
            string CachedJson() => Read(Path.ChangeExtension(cache, ".csgjson"));
            Assert.True(EngineLoop.RunUntil(() => Loaded("hall.fbx") != null && File.Exists(cache) && CachedJson().Contains("\"A\""), 20), Server.Output);
            Transform loader = Loaded("hall.fbx").transform;
            Assert.True(EngineLoop.RunUntil(() => Near(loader.position, new Vector3(1, 2, 3)), 5));
            Assert.True(Near(loader.rotation.eulerAngles, new Vector3(0, 90, 0)));
            Assert.True(Near(loader.localScale, new Vector3(2, 2, 2)));
            Assert.NotEqual(model, File.ReadAllBytes(cache));
            Assert.Equal(model, RENDABEXCryptData.AESDecryption(File.ReadAllBytes(cache)));
            Assert.True(WaitFor(() => Read(otherCache).Contains("\"A\""), 20), other.Output);
            Assert.Equal(2, files.Count("models/hall.fbx"));

            // Moved: the same content at a new pose, nothing downloaded again.
            Call("PUT", "meeting/DEMO/asset/1", AssetJson(1, "hall.fbx", url, "A", "4,0,0", "0,0,0", "1,1,1"));
            Assert.True(EngineLoop.RunUntil(() => Near(loader.position, new Vector3(4, 0, 0)) && Near(loader.localScale, Vector3.one), 10));
            Assert.Equal(2, files.Count("models/hall.fbx"));

            // New content: a new checksum loads it again on every client, and the cache follows.
            files.Put("models/hall.fbx", Encoding.ASCII.GetBytes("Kaydara FBX Binary  hall v2"));
            Call("PUT", "meeting/DEMO/asset/1", AssetJson(1, "hall.fbx", url, "B", "4,0,0"));
            Assert.True(EngineLoop.RunUntil(() => files.Count("models/hall.fbx") == 4 && CachedJson().Contains("\"B\""), 20));
            Assert.True(EngineLoop.RunUntil(() => loader == null && Loaded("hall.fbx") != null && Read(otherCache).Contains("\"B\""), 10));

            // Removed on every client; added again, it comes from the cache.
            Call("DELETE", "meeting/DEMO/asset/1");
            Assert.True(EngineLoop.RunUntil(() => Loaders.Length == 0, 10));
            Call("POST", "meeting/DEMO/asset", AssetJson(1, "hall.fbx", url, "B", "0,0,0"));
            Assert.True(EngineLoop.RunUntil(() => Loaded("hall.fbx") != null, 10));
            EngineLoop.RunFor(1);
            Assert.Equal(4, files.Count("models/hall.fbx"));
        }

        [Fact]
        public void ServiceAsset_FailedDownload_ShowsTheErrorToast()
        {
            files = new MediaServer();
            JoinMeeting();
            Call("POST", "meeting/DEMO/asset", AssetJson(1, "missing.fbx", files.Url + "models/missing.fbx", "A", "0,0,0"));
            Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<RENDABEXFeedbackArea>()
                .SelectMany(a => a.GetComponentsInChildren<TextMeshProUGUI>()).Any(t => t.text.Contains("Connection Error")), 20));
            Assert.Equal(1, files.Count("models/missing.fbx"));
            Assert.False(File.Exists(Path.Combine(Application.temporaryCachePath, "missing.fbx.csgmodel")));
        }

        [Fact]
        public void Placeholder_UrlHashN_ResolvesToAssetN_AndFollowsItsChange()
        {
            JoinMeeting();
            Call("POST", "meeting/DEMO/asset", AssetJson(22005, "intro.mp4", "http://127.0.0.1/media/intro.mp4", "A", "0,0,0"));
            int updates = 0;
            RENDABEX.i4MEETING.Globals.AssetUpdate onUpdate = () => updates++;
            RENDABEXPlaceholderHelper.AssetInfoUpdate += onUpdate;
            try
            {
                Assert.True(EngineLoop.RunUntil(() => updates > 0, 20), Server.Output);
                Assert.Equal("Placholder_5", Loaders.Single().name);
                Assert.Equal("poster.png;http://127.0.0.1/media/intro.mp4;", RENDABEXPlaceholderHelper.getURLorPlaceholderURL("poster.png;URL#5;URL#9"));
                Assert.True(RENDABEXPlaceholderHelper.TryGetPlaceholderName("URL#5", out string name));
                Assert.Equal("intro.mp4", name);
                Assert.False(RENDABEXPlaceholderHelper.TryGetPlaceholderName("URL#9", out _));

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
            files = new MediaServer();
            byte[] bundle = Encoding.ASCII.GetBytes("UnityFS bundle " + Guid.NewGuid());
            files.Put("bundles/win.asb", bundle);
            GameObject machine = EngineLoop.NewPrefab("Machine");
            var steel = new Material(Shader.Find("Standard")) { name = "Steel" };
            var logo = new Texture2D(2, 2) { name = "Logo" };
            AssetBundle content = AssetBundle.Register(bundle, "resources");
            content.AddAsset("assets/resources/machine.prefab", machine);
            content.AddAsset("assets/resources/steel.mat", steel);
            content.AddAsset("assets/resources/texturen/logo.png", logo);

            JoinMeeting("{ \"meetingId\": \"DEMO\", \"serverId\": \"S1\", \"mirrorServerPort\": 7777, \"assetBundles\": [ { \"id\": \"B1\", \"mode\": 2, \"stgPreSgnPath\": [ \""
                + files.Url + "bundles/android.asb?sig=1\", \"" + files.Url + "bundles/win.asb?sig=1\" ] } ] }");
            Assert.True(EngineLoop.RunUntil(() => RENDABEXResources.GetGameObjectFromResources("machine") != null, 20), Server.Output);
            Assert.Same(machine, RENDABEXResources.GetGameObjectFromResources("machine"));
            Assert.Same(steel, RENDABEXResources.GetMaterialFromResources("steel"));
            Assert.Same(logo, RENDABEXResources.GetTextureFromResources("Texturen/logo"));
            Assert.Equal(0, files.Count("bundles/android.asb"));
        }

        #endregion
    }

    /// <summary>
    /// What a loaded model's mapping files and metadata do to its parts (the import stand-in reads
    /// no model format, so the parts are made here as an imported model would hold them).
    /// </summary>
    public class ModelPartTests : EngineTest
    {
        private readonly string workingDirectory = Directory.GetCurrentDirectory();

        public override void Dispose()
        {
            Directory.SetCurrentDirectory(workingDirectory);
            base.Dispose();
            Resources.Clear();
        }

        private static GameObject Part(GameObject root, string name, Vector3 position, params (string key, string value)[] metadata)
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform, false);
            go.transform.position = position;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = name, color = Color.grey };
            go.AddComponent<MeshCollider>();
            if (metadata.Length > 0)
            {
                var collection = go.AddComponent<AssimpMetadataCollection>();
                foreach (var (key, value) in metadata)
                {
                    collection.Add(new AssimpMetadata(key, value));
                }
            }
            return go;
        }

        private static string Row(string type, string pattern, string prefab, string command, params string[] parameters)
            => string.Join(";", new[] { "val", type, pattern, prefab, command }.Concat(parameters).Concat(Enumerable.Repeat("", 10 - parameters.Length)));

        private static GameObject Template(string name, params string[] children)
        {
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
        public void MapObjects_ByTheCommonAndTheModelsCsv_LightReplaceMaterialTextureColourRemove()
        {
            Directory.CreateDirectory(DataRoot);
            Directory.SetCurrentDirectory(DataRoot);
            var brick = new Material(Shader.Find("Standard")) { name = "brick" };
            var parquet = new Texture2D(4, 4) { name = "parquet" };
            GameObject bush = EngineLoop.NewPrefab("Bush");
            Resources.Register("brick", brick);
            Resources.Register("Texturen/parquet", parquet);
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
            var root = new GameObject("hall.fbx");
            GameObject lights = new GameObject("CEILING_LIGHTS");
            lights.transform.SetParent(root.transform, false);
            GameObject lamp = Part(lights, "Lamp", new Vector3(0, 3, 0));
            GameObject wallA = Part(root, "WALL_A", Vector3.zero), wallB = Part(root, "WALL_B", Vector3.zero);
            GameObject bush1 = Part(root, "BUSH_1", new Vector3(5, 0, 1));
            GameObject floor = Part(root, "FLOOR_1", Vector3.zero), pipe = Part(root, "Pipe_12", Vector3.zero), glass = Part(root, "Glass", Vector3.zero);

            root.AddComponent<ObjectMapping>().StartMapping(root, "hall.fbx");
            EngineLoop.RunFrame();

            Light light = lamp.GetComponentInChildren<Light>();
            Assert.Equal(LightType.Point, light.type);
            Assert.Equal(2f, light.intensity);
            Assert.StartsWith("brick", wallA.GetComponent<MeshRenderer>().sharedMaterial.name);
            Assert.Equal(new Vector2(0.5f, 0.25f), wallA.GetComponent<MeshRenderer>().sharedMaterial.mainTextureScale);
            Assert.Equal(Color.blue, wallB.GetComponent<MeshRenderer>().sharedMaterial.color);
            Assert.False(glass.GetComponent<MeshCollider>().enabled);
            Assert.True(bush1 == null);
            Transform newBush = root.transform.Cast<Transform>().Single(t => t.name.StartsWith("Bush"));
            Assert.Equal(new Vector3(5, 0, 1), newBush.position);
            Assert.Equal(45f, newBush.eulerAngles.y, 2);
            Assert.Equal(new Vector3(2, 2, 2), newBush.localScale);
            Assert.Same(parquet, floor.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);
            Assert.Equal(new Color(1f, 0.5f, 0f, 1f), pipe.GetComponent<MeshRenderer>().sharedMaterial.color);
        }

        [Theory]
        [InlineData("door_single", "1;2010;1010;50;240;10;30;0;0;5")]
        [InlineData("rolling_gate", "0;2000;2000;30;150;0")]
        public void DoorOrGate_FromMetadata_OpensWhenAPlayerEnters_ClosesWhenItLeaves(string prefab, string parameters)
        {
            Resources.Register(prefab, prefab == "door_single"
                ? Template(prefab, "leaf/doorleaf", "leaf/hinge", "frame/frame_left", "frame/frame_right", "frame/frame_upper")
                : Template(prefab, "gate/rolling_gate", "frame/frame_left", "frame/frame_right", "frame/shutter_box"));
            ((GameObject)Resources.Load(prefab)).AddComponent<BoxCollider>().isTrigger = true;
            var root = new GameObject("hall.fbx");
            GameObject part = Part(root, "Entrance", new Vector3(3, 0, 2), ("VF_PREFAB", prefab.ToUpper()), ("VFP000", "1"), ("VFP001", parameters));
            part.transform.rotation = Quaternion.Euler(0, 30, 0);

            root.AddComponent<ReadMetaData>().GetObjectMetadata(root, "hall.fbx", false);
            EngineLoop.RunFrame();
            Assert.True(part == null);
            GameObject door = root.transform.GetChild(0).gameObject;
            Assert.Equal(new Vector3(3, 0, 2), door.transform.position);
            Assert.Equal(30f, door.transform.eulerAngles.y, 2);
            float Opening() => prefab == "door_single"
                ? Quaternion.Angle(Quaternion.identity, door.transform.Find("leaf").localRotation) / 90f
                : 1f - door.transform.Find("gate/rolling_gate").localScale.y / 2f;
            Assert.Equal(0f, Opening(), 2);

            var player = new GameObject("Player") { tag = "Player" };
            player.AddComponent<CharacterController>();
            player.transform.position = door.transform.position;
            Assert.True(EngineLoop.RunUntil(() => Opening() > 0.98f, 5));
            player.transform.position = new Vector3(10, 0, 2);
            Assert.True(EngineLoop.RunUntil(() => Opening() < 0.02f, 5));
        }

        [Theory]
        [InlineData("file")]
        [InlineData("metadata")]
        public void Part_MovesAlongTheBezierPathOfItsMetadata(string source)
        {
            Directory.CreateDirectory(DataRoot);
            File.WriteAllText(Path.Combine(DataRoot, "lift.txt"), "0 0 0 0 0 300 0 0 600 0 0 900 -- lift\n");
            var root = new GameObject("hall.fbx");
            GameObject cage = source == "file"
                ? Part(root, "Cage", Vector3.zero, ("VF_BEZIER", "lift.txt"), ("VF_SPEED", "1"))
                : Part(root, "Cage", Vector3.zero, ("VF_BEZIER", "bMeta:lift"), ("VF_SPEED", "1"), ("VFB000", "2"), ("VFB001", "0,0,0,0,0,300,"), ("VFB002", "0,0,600,0,0,900"));

            root.AddComponent<ReadMetaData>().GetObjectMetadata(root, Path.Combine(DataRoot, "hall.fbx"), false);

            Assert.NotNull(cage.GetComponent<FollowBezierPath>());
            Assert.True(EngineLoop.RunUntil(() => cage.transform.position.y > 0.1f && cage.transform.position.y < 0.8f, 5));
            Assert.True(Near(cage.transform.position, new Vector3(0, cage.transform.position.y, 0)));
            Assert.True(EngineLoop.RunUntil(() => Near(cage.transform.position, new Vector3(0, 0.9f, 0)), 5));
            EngineLoop.RunFor(0.2f);
            Assert.True(Near(cage.transform.position, new Vector3(0, 0.9f, 0)));
        }

        private static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;
    }
}
