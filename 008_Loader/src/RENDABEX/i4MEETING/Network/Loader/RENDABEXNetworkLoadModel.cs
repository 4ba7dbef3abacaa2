/*
 * Loads a 3D model for a networked object from a JSON asset description that reaches clients
 * through a synced string, an RPC or the server-side LoadAsset/UpdateAsset calls. Each path parses
 * the JSON into the m_ fields through AssetStringChanged. LoadModelWithTrilib then either marks
 * the object as a placeholder or starts the downloadFile coroutine. downloadFile reads an
 * encrypted disk cache or downloads the bytes, and loadFile imports them with TriLib.
 * GameObjectLoadedCallback orients and shades the result, writes the cache and attaches
 * annotations. Progress is reported through the two progress events, and the component also holds
 * synced marker state and a list of annotation objects.
 */
using RENDABEX.i4MEETING.Convert;
using RENDABEX.i4MEETING.Crypto;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.WebError;
using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.Network.Placeholder;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Optionsmenu;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.I4.UI.Dialogs;
using Mirror;
using Newtonsoft.Json;
using beldenia.XR_MediaAnnotations.Core;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using TriLib;
using UnityEngine;
using UnityEngine.Networking;
using VPC_Service_API.Model;
using Lean.Localization;
using ObjMapping;
using beldenia.XR_MediaAnnotations;
using System.Net.Security;
using RENDABEX.i4MEETING.VR.Common;

namespace RENDABEX.i4MEETING.Network.Loader
{
    /// <summary>
    /// The two progress events, the annotationObjs list methods and the LoadAsset/UpdateAsset pair
    /// make up the public surface that other code drives.
    /// </summary>
    public class RENDABEXNetworkLoadModel : NetworkBehaviour, IProgressLoad, IObjectList, IAssetToBaseType
    {
        /// <summary>
        /// The cache keeps two files per asset name under Application.temporaryCachePath: the
        /// encrypted model bytes and a JSON sidecar with checksum and storage path. A cache entry
        /// counts only when both exist.
        /// </summary>
        private const string ENCODEDMODELFILEENDING = ".csgmodel";
        private const string MODELFILEJSONENDING = ".csgjson";

        private Stack<Transform> LODs;
        private Queue<LOD> preLodGroup = new Queue<LOD>();
        private string[] LODsName;
        private int LODIndex = 0;
        private LODGroup currentLODGroup;
        private Rewired.Player player;

        /// <summary>
        /// Collects the numbered AnnotReference_N metadata of the child being processed, keyed by
        /// N, so Values comes out in ascending N order. It is cleared after each annotation that
        /// used it.
        /// </summary>
        private SortedList<int, string> AnnotReferences = new SortedList<int, string>();
                
        /// <summary>
        /// Objects registered through AddObject; DeleteAndRemoveAllObjects destroys them across the
        /// network.
        /// </summary>
        private List<GameObject> annotationObjs = new List<GameObject>();

        /// <summary>
        /// SetShader first gives every material TwoSidedShader and switches to DefaultShader only
        /// for textured, cutout or transparent materials.
        /// </summary>
        [UnityEngine.SerializeField] private Shader DefaultShader;
        [UnityEngine.SerializeField] private Shader TwoSidedShader;
        [SerializeField] private GameObject LightPrefab;
        [SerializeField] private GameObject ProgressBarPrebfab;

        /// <summary>
        /// Handed unchanged to Annotator.AttachSingle for every annotation found in the loaded
        /// model.
        /// </summary>
        [SerializeField] private PrefabSetSCO prefabSetSCO;
        
        /// <summary>
        /// Mirror calls AssetStringChanged on clients whenever this JSON string changes, so the m_
        /// fields below follow it without a separate message.
        /// </summary>
        [SyncVar(hook = nameof(AssetStringChanged))] public string Asset;

        private string m_assetMeetingID;
        private string m_assetName;
        private int m_assetMode;
        private string m_assetURL;
        private string m_assetAWSPath;
        private string m_assetCheckSum;
        private Vector3 m_assetPosition;
        private Vector3 m_assetScale;
        private Vector3 m_assetRotation;
        private string m_AssetCredentialsUsername;
        private string m_AssetCredentialsPassword;


        public event RENDABEXProgressForObject onProgressForObject;
        /// <summary>
        /// Written by the server's marker message handler or by Cmd_UpdateHasBeenMarked, and synced
        /// to clients with marketObject.
        /// </summary>
        [SyncVar] private bool hasBeenMarked;
        public event RENDABEXProgressForObjectDone onProgressForObjectDone;
        [SyncVar] private GameObject marketObject;

        /// <summary>
        /// Stays -1 until a JSON string parses. Values above 22000 make the object a placeholder
        /// instead of a downloaded model.
        /// </summary>
        private int m_assetID = -1;
        public int AssetID { get { return m_assetID; } }
        public string AssetMeetingID { get { return m_assetMeetingID; } }
        public string AssetName { get { return m_assetName; } }
        public int AssetMode { get { return m_assetMode; } }
        public string AssetURL { get { return m_assetURL; } }
        public string AssetAWSPath { get { return m_assetAWSPath; } }
        public string AssetCheckSum { get { return m_assetCheckSum; } }
        public Vector3 AssetPosition { get { return m_assetPosition; } }
        public Vector3 AssetRotation { get { return m_assetRotation; } }
        public Vector3 AssetScale { get { return m_assetScale; } }
        public string AssetCredentialsUsername { get { return m_AssetCredentialsUsername; } }
        public string AssetCredentialsPassword { get { return m_AssetCredentialsPassword; } }
        /// <summary>
        /// The setter writes the SyncVar directly, so it relies on the hook and does not send
        /// RpcLoadAsset or RpcUpdateAsset.
        /// </summary>
        public string AssetJsonString { get => Asset; set => Asset = value; }

        private bool developmentVersion = false;

        /// <summary>
        /// Children of the loaded model whose names are in this list get this object's layer in
        /// GameObjectLoadedCallback.
        /// </summary>
        private string[] triggerObjectNames = 
            { "InfoTrigger_01", "InfoTrigger_02", "InfoTrigger_03", "InfoTrigger_04", "InfoTrigger_05",
            "InfoTrigger_06", "InfoTrigger_07", "InfoTrigger_08", "InfoTrigger_09", "InfoTrigger_10",
            "InfoTrigger_11", "OBJ_111058", "OBJ_104346", "OBJ_110026", "OBJ_110284"};

        #region LOD_Loader
        /// <summary>
        /// Other methods call this directly with an empty old value to refresh the fields from a
        /// string outside the hook. An empty or null new value leaves all fields as they were.
        /// </summary>
        private void AssetStringChanged(string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                return;
            }
            try
            {
                var deserializedAsset = JsonConvert.DeserializeObject<Asset>(newValue);

                m_assetID = deserializedAsset.Id;
                // A null MeetingId stays null instead of throwing.
                m_assetMeetingID = deserializedAsset.MeetingId?.ToUpper();
                m_assetName = deserializedAsset.Name;
                m_assetMode = deserializedAsset.Mode;
                // Trim throws if either storage path is null. The catch below logs it, so fields
                // assigned before the throw hold new values while those after it keep old ones.
                m_assetURL = deserializedAsset.StgPreSgnPath.Trim();
                m_assetAWSPath = deserializedAsset.StgRelPath.Trim();
                m_assetCheckSum = deserializedAsset.StgChecksum;
                m_assetPosition = ApiConverter.DefVecToVector3(deserializedAsset.Position);
                m_assetScale = ApiConverter.DefVecToVector3(deserializedAsset.Scale);
                m_assetRotation = ApiConverter.DefVecToVector3(deserializedAsset.Rotation);
                // Credentials are only replaced when the JSON carries them; otherwise the previous
                // username and password remain.
                if (deserializedAsset.StgCredentials != null)
                {
                    m_AssetCredentialsUsername = deserializedAsset.StgCredentials.User;
                    m_AssetCredentialsPassword = deserializedAsset.StgCredentials.Pass;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error at Parse Asset : " + newValue + " Error:" + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// A client that joins after the asset was set receives Asset with the initial sync state,
        /// so the load starts here rather than from an RPC.
        /// </summary>
        public override void OnStartClient()
        {
            base.OnStartClient();

            if (!string.IsNullOrEmpty(Asset))
            {
                LoadModelWithTrilib(Asset);
            }
        }

        /// <summary>
        /// An empty argument reloads whatever Asset already holds, so the server can trigger a
        /// reload without resending the JSON.
        /// </summary>
        [ClientRpc]
        public void RpcLoadAsset(string asset)
        {
            if (!string.IsNullOrEmpty(asset))
            {
                Asset = asset;
            }

            if (!string.IsNullOrEmpty(Asset))
            {
                LoadModelWithTrilib(Asset);
            }
        }

        /// <summary>
        /// Refreshes the parsed fields without reloading the model. For placeholders it also asks
        /// the placeholder helper to update its info.
        /// </summary>
        [ClientRpc]
        public void RpcUpdateAsset(string asset)
        {
            if (!string.IsNullOrEmpty(asset))
            {
                Asset = asset;
            }
            if (!string.IsNullOrEmpty(Asset))
            {
                AssetStringChanged("", Asset);
                try
                {
                    // Same threshold as in LoadModelWithTrilib: IDs above 22000 are placeholders.
                    if (m_assetID > 22000)
                    {
                        RENDABEXPlaceholderHelper.UpdateAssetInfo();
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError("Error at deserialize Asset Object : " + ex.Message);
                }
            }
        }


        /// <summary>
        /// Runs on both server and client; the handler registration below is not limited to the
        /// server.
        /// </summary>
        private void Start()
        {
            try
            {
                //Set Player
                if (isClient)
                {
                    // The Rewired player is only fetched on non-VR or mobile builds, matching the
                    // condition in downloadFile.
                    if (!RENDABEXPlatformHelper.IsVR || RENDABEXPlatformHelper.IsMobilePlatform)
                    {
                        player = ReInput.players.GetPlayer(0);
                    }
                }

                // Registers onRENDABEXUpdateMarker for RENDABEXUpdateMarker messages on the server
                // without requiring authentication, replacing any handler registered before.
                NetworkServer.ReplaceHandler<RENDABEXUpdateMarker>(onRENDABEXUpdateMarker, false);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error at Start LoadModel: " + ex.Message);
            }
        }

        /// <summary>
        /// Parses the string first because the placeholder check and the download both read the m_
        /// fields set by AssetStringChanged.
        /// </summary>
        private void LoadModelWithTrilib(string asset)
        {
            AssetStringChanged("", asset);

            //Its a Placeholder
            if (AssetID > 22000)
            {
                // Example: AssetID 22005 gives the name "Placholder_5". No model is downloaded for
                // placeholders.
                gameObject.name = "Placholder_" + (AssetID -22000);
                 
                RENDABEXPlaceholderHelper.UpdateAssetInfo();
                return;
            }

            // Mode 0 downloads with the SSL flag set, modes 1 and 2 without it; any other mode
            // loads nothing.
            switch (AssetMode)
            {
                case 0:
            // Adds a certificate check that accepts only certificates with no policy errors. Each
            // mode-0 load adds one more delegate to the process-wide callback.
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) => errors == SslPolicyErrors.None;

            // SSL=true makes downloadFile add a Basic authorization header and, on WebGL outside
            // the editor, swap the file host for the network address.
            StartCoroutine(downloadFile(true));
                         break;

                case 1:
                case 2:
                StartCoroutine(downloadFile(false));
                break;
            }
        }

        /// <summary>
        /// The command-line no-caching flag forces false, which makes every load download and skip
        /// the cache read.
        /// </summary>
        private bool CheckIfFileAlreadyExists(string VPCAssetName)
        {
            if (RENDABEXSingleton<RENDABEX.i4MEETING.Utility.CommandLine>.Instance.TryGet_NoCaching(out bool flag) && flag)
            {
                return false;
            }

            var ModelFilePath = ModelPath(VPCAssetName);
            var JsonFilePath = ModelJsonPath(VPCAssetName);

            // Requires both the model and the sidecar, because the checksum check reads the
            // sidecar and would throw without it.
            if (File.Exists(ModelFilePath) && File.Exists(JsonFilePath))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Precondition: the sidecar exists, since ReadAllText throws otherwise. downloadFile calls
        /// it only after CheckIfFileAlreadyExists and catches any exception.
        /// </summary>
        private bool CheckFileOnTempPathWithChecksum(string VPCAssetName, string VPCAssetCheckSum, string VPCAssetAWSPath)
        {
            var ModelFilePath = ModelPath(VPCAssetName);
            var JsonFilePath = ModelJsonPath(VPCAssetName);

            var checksum = File.ReadAllText(JsonFilePath);

            var parsedChecksumFile = JsonUtility.FromJson<ModelCachingJson>(checksum);

            // Both the stored checksum and the stored storage path must equal the current asset's.
            // A changed file on the server therefore invalidates the cache even if the name is
            // unchanged.
            if (parsedChecksumFile != null && string.Compare(parsedChecksumFile.Checksum, VPCAssetCheckSum) == 0  && string.Compare(parsedChecksumFile.awsPath, VPCAssetAWSPath) == 0)
            {
                return true;
            }

            // A stale entry is deleted here, so the next load writes a fresh one after
            // downloading.
            RemoveTempDataForAsset(VPCAssetName);
            return false;
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so this can run when only one of the pair
        /// exists.
        /// </summary>
        private void RemoveTempDataForAsset(string VPCAssetName)
        {
            var ModelFilePath = ModelPath(VPCAssetName);
            var JsonFilePath = ModelJsonPath(VPCAssetName);

            File.Delete(ModelFilePath);
            File.Delete(JsonFilePath);
        }

        /// <summary>
        /// Any read or decryption failure is rethrown as a new Exception. The caller in
        /// downloadFile catches it, logs it and deletes the cache entry.
        /// </summary>
        private byte[] LoadFileFromTemp(string VPCAssetName)
        {
            byte[] LoadedAssetData = null;
            try
            {
                LoadedAssetData = RENDABEXCryptData.AESDecryption(File.ReadAllBytes(ModelPath(VPCAssetName)), "");
            }
            catch (Exception e)
            {
                throw new Exception("Error at Decrypt file : " + e.Message);
            }
            return LoadedAssetData;
        }

        /// <summary>
        /// Steps: open a progress entry, try the disk cache, adjust the URL, wait for a download
        /// slot, download if the cache gave nothing, wait for menus to close, then hand the bytes
        /// to loadFile.
        /// </summary>
        private IEnumerator downloadFile(bool SSL)
        {
            // Local copy, because the URL rewrites below must not change AssetURL.
            var url = AssetURL;
            var waitForOneSecond = new WaitForSeconds(1.0f);

            try
            {
                // A failure to create the progress entry is only logged, so the download still
                // proceeds.
                RENDABEXProgressDialog.Instance.createNewProgress(this, AssetName);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at create ProgressBar: " + e.Message);
            }

            // Default host for the WebGL rewrite when no network manager exists; otherwise it is
            // replaced by the manager's network address.
            var hostName = "server.example";


            // Waits two frames before touching the disk or network.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            byte[] FileData = null;

            //try to load model from disk cache
            try
            {
                // WebGL never reads from the cache, and it is not written there either (see
                // GameObjectLoadedCallback).
                if (Application.platform != RuntimePlatform.WebGLPlayer)
                {
                    if (CheckIfFileAlreadyExists(AssetName))
                    {
                        if (CheckFileOnTempPathWithChecksum(AssetName,AssetCheckSum,AssetAWSPath))
                        {
                            Debug.Log("Load Asset " + AssetName + " from Cache");
                            FileData = LoadFileFromTemp(AssetName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Error on Load " + AssetName + " from cache : " + e.Message);
                RemoveTempDataForAsset(AssetName);
            }

            // The network manager, when present, supplies the host for the WebGL rewrite and the
            // development flag.
            if (RENDABEXNetworkManager.RENDABEXSingelton != null)
            {
                hostName = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
                developmentVersion = RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion;
            }

            if (RENDABEXPlatformHelper.IsWebGL && !RENDABEXPlatformHelper.IsEditor)
            {
                if (SSL)
                {
                    url = url.Replace("files.example", hostName);
                }
                else
                {
                    if (!url.Contains("https"))
                    {
                        url = url.Replace("http", "https");
                    }                   
                }
            }

            // Convert ressource url in https Mode
            if (RENDABEXNetworkManager.RENDABEXSingelton != null && !RENDABEXNetworkManager.RENDABEXSingelton.noSSL &&
                AssetMode == 1 && !AssetURL.Contains("https"))
            {
                url = AssetURL.Replace("http", "https");
            }

            // Caps how many downloads run at once: two normally, one on WebGL.
            int MaxDownloadCount = 2;

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                MaxDownloadCount = 1;
            }

            // Polls every frame until the progress dialog's count drops below the cap.
            while (RENDABEXProgressDialog.Instance.ProgressCount >= MaxDownloadCount)
            {
                yield return null;
            }

            // First progress step. The download itself covers 0.01 to 0.05, and the importer
            // reports from 0.05 on.
            onProgressForObject?.Invoke(0.01f);

            // Skipped when the cache produced bytes; FileData stays null after a cache miss or
            // cache error.
            if (FileData == null)
            {
                var www = UnityWebRequest.Get(url);
                // Mode 0 sends Basic authentication built from the credentials parsed from the
                // asset JSON.
                if (SSL)
                {
                    var authentication = authenticate(AssetCredentialsUsername, AssetCredentialsPassword);

                    www.SetRequestHeader("AUTHORIZATION", authentication);
                }

                var operation = www.SendWebRequest();

                // Polls each frame until the request finishes or its result turns into any of the
                // three error results.
                while (!operation.isDone && www.result != UnityWebRequest.Result.ConnectionError &&
                    www.result != UnityWebRequest.Result.DataProcessingError && www.result != UnityWebRequest.Result.ProtocolError)
                {
                    yield return null;
                }

                // On failure the coroutine ends after reporting, so loadFile never runs for this
                // asset.
                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogError(www.error);
                    Debug.Log("Error at Download: " + www.url);
                    
                    try
                    {
                        // The fallback text holds a {0} slot for the error. Connection errors are
                        // described by the error string, other failures by the HTTP response code.
                        var errorString = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}");
                        if (www.result == UnityWebRequest.Result.ConnectionError)
                        {
                            errorString = string.Format(errorString, RENDABEXWebRequestErrorManager.GetErrorMessage(www.error));
                        }
                        else
                        {
                            errorString = string.Format(errorString, RENDABEXWebRequestErrorManager.GetErrorMessage(www.responseCode));
                        }
                        
                        RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(errorString, RENDABEXSystemMessageType.Error);

                        // Signals completion even on failure so listeners can close this object's
                        // progress entry.
                        onProgressForObjectDone?.Invoke();
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error: " + e.Message);

                    }
                    www.Dispose();

                    yield break;
                }
                else
                {
                    // The downloaded bytes are not written to the cache here; that happens only
                    // after a successful import.
                    FileData = www.downloadHandler.data;

                    Debug.Log("Load Asset " + AssetName + " from Cloud");

                    www.Dispose();
                }
            }

            // Random file name under the temporary cache, passed to loadFile as its load path.
            string loadThis = Application.temporaryCachePath + Path.DirectorySeparatorChar + Path.GetRandomFileName();

            onProgressForObject?.Invoke(0.05f);

            // On non-VR or mobile builds the load waits, checking once per second, while the
            // options menu or help screen is open.
            if (!RENDABEXPlatformHelper.IsVR || RENDABEXPlatformHelper.IsMobilePlatform)
            {
                if (player == null)
                {
                    player = ReInput.players.GetPlayer(0);
                }

                while (RENDABEXManueCanvas.MenuIsShown || RENDABEXHelpScreenLanguage.isShown)
                {
                    yield return waitForOneSecond;
                }
            }



            // WebGL frees unused assets and runs the garbage collector, then waits three frames
            // before the import allocates more.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                Resources.UnloadUnusedAssets();
                GC.Collect();

                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            // Passes the asset name, checksum and storage path through so the loaded callback can
            // write the cache sidecar.
            loadFile(loadThis, AssetName,AssetCheckSum,AssetAWSPath, FileData);
        }

        /// <summary>
        /// Builds a Basic authorization value from "username:password" encoded as ISO-8859-1 and
        /// Base64. Example: "a" and "b" give "Basic YTpi".
        /// </summary>
        private string authenticate(string username, string password)
        {
            string combinedCredentials = username + ":" + password;
            combinedCredentials = System.Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(combinedCredentials));
            combinedCredentials = "Basic " + combinedCredentials;

            return combinedCredentials;
        }

        /// <summary>
        /// Configures TriLib, collects axis and scale metadata during the import, then runs either
        /// the success callback or the error callback. Both end by disposing the loader.
        /// </summary>
        private void loadFile(string loadPath, string VPCAssetName,string VPCAssetCheckSum,string VPCAssetAWSPath, byte[] fileData)
        {
            AssetLoaderAsync assetLoader = new AssetLoaderAsync();
            var AssetName = VPCAssetName;

            try
            {
                var LoaderOptions = AssetLoaderOptions.CreateInstance();

                // Mesh colliders are generated, the original transforms are kept, and 32-bit
                // indices allow meshes with more than 65535 vertices.
                LoaderOptions.GenerateMeshColliders = true;
                LoaderOptions.AddAssetUnloader = true;
                LoaderOptions.AutoPlayAnimations = true;
                LoaderOptions.MaterialTransparencyMode = MaterialTransparencyMode.Unlit;
                LoaderOptions.UseOriginalPositionRotationAndScale = true;
                LoaderOptions.Use32BitsIndexFormat = true;

                // The smoothing angles come from the serialized fields, 89 and 45 degrees by
                // default.
                LoaderOptions.AdvancedConfigs.Add(AssetAdvancedConfig.CreateConfig(AssetAdvancedPropertyClassNames.FbxMaxSmoothingAngle, NormalsMaxSmoothingAngle));
                LoaderOptions.AdvancedConfigs.Add(AssetAdvancedConfig.CreateConfig(AssetAdvancedPropertyClassNames.TangentSmoothingAngle, TangentsMaxSmoothingAngle));


                LoaderOptions.DontLoadAnimations = false;
                LoaderOptions.DontApplyAnimations = false;
                LoaderOptions.AnimationWrapMode = WrapMode.Loop;
                LoaderOptions.DontLoadLights = false;

                //add a callback to get all informations of original model
                assetLoader.OnMetadataProcessed += (AssimpMetadataType metadataType, uint metadataIndex, string metadataKey, object metadataValue) =>
                {
                    // The numeric value is cast onto the Axis order: 0 is X, 1 is Y, 2 is Z.
                    if (metadataKey == "UpAxis")
                        UpAxis = (Axis)System.Convert.ToSingle(metadataValue);
                    // A value of exactly 1 means plus; any other value means minus.
                    if (metadataKey == "UpAxisSign")
                        UpSign = System.Convert.ToSingle(metadataValue) == 1 ? sign.plus : sign.minus;

                    if (metadataKey == "FrontAxis")
                        frontAxis = (Axis)(System.Convert.ToSingle(metadataValue));
                    if (metadataKey == "FrontAxisSign")
                        frontSign = System.Convert.ToSingle(metadataValue) == 1 ? sign.plus : sign.minus;

                    if (metadataKey == "CoordAxis")
                        CoordAxis = (Axis)(System.Convert.ToSingle(metadataValue));
                    if (metadataKey == "CoordAxisSign")
                        CoordSign = System.Convert.ToSingle(metadataValue) == 1 ? sign.plus : sign.minus;

                    // A factor of 1 is used as is; any other factor is divided by 100. Example:
                    // 100 gives a scale of 1, and 2.54 gives 0.0254.
                    if (metadataKey == "UnitScaleFactor")
                    {
                        var val = System.Convert.ToSingle(metadataValue);
                        if (val != 1)
                        {
                            LoaderOptions.Scale = val / 100.000000f;
                        }
                        else
                        {
                            LoaderOptions.Scale = val;
                        }
                    }
                };

                // The bytes are imported as FBX with this object as parent. Arguments passed as
                // null leave those hooks unset.
                assetLoader.LoadFromMemoryWithTextures(fileData, "fbx", LoaderOptions, gameObject, delegate (GameObject loadedGameObject)
                {
                    // GameObjectLoadedCallback runs before the done event, so orientation,
                    // shaders, cache and annotations are in place when listeners hear of
                    // completion.
                    GameObjectLoadedCallback(loadedGameObject, VPCAssetName, VPCAssetCheckSum, VPCAssetAWSPath, fileData);
                    onProgressForObjectDone?.Invoke();
                    if (loadedGameObject != null)
                    {
                        // Added to the root of the loaded object's hierarchy, and only when the
                        // import returned an object.
                        loadedGameObject.transform.root.gameObject.AddComponent<RENDABEXSpawnedObjectStates>();
                    }
                    RENDABEXHighligthStructsEvents.GetMarkedList();
                    assetLoader.Dispose();
                }, null,
                    null, null, new AssimpInterop.ProgressCallback(progressCallback), new LoadException(e =>
                    {
                        Debug.LogError("Exception while loading:" + e.Message);

                        var errorString = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/LOADING", "Exception while loading") + ": " + AssetName;

                        RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(errorString, RENDABEXSystemMessageType.DownloadError);

                        showMessageDialog(errorString);

                        onProgressForObjectDone?.Invoke();
                        RENDABEXHighligthStructsEvents.GetMarkedList();

                        // Deletes a cache entry that may have supplied the failing bytes, so the
                        // next attempt downloads again.
                        if (CheckIfFileAlreadyExists(VPCAssetName))
                        {
                            RemoveTempDataForAsset(VPCAssetName);
                        }
                        assetLoader.Dispose();
                    }));
            }
            catch (Exception e)
            {
                Debug.LogError("Exception while loading:" + e.Message);

                var errorString = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/LOADING", "Exception while loading") + ": " + AssetName;

                RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(errorString, RENDABEXSystemMessageType.DownloadError);

                showMessageDialog(errorString);
            }
        }

        /// <summary>
        /// Example: asset name "Pump" maps to "Pump.csgmodel" in the temporary cache folder;
        /// ModelJsonPath gives "Pump.csgjson".
        /// </summary>
        private string ModelPath(string AssetName)
        {
            return Path.Combine(Application.temporaryCachePath, AssetName + ENCODEDMODELFILEENDING);
        }

        private string ModelJsonPath(string AssetName)
        {
            return Path.Combine(Application.temporaryCachePath, AssetName + MODELFILEJSONENDING);
        }

        /// <summary>
        /// Writes nothing when a matching entry already exists. Otherwise it encrypts the bytes
        /// with the device identifier and writes the model file and then the sidecar.
        /// </summary>
        private void WriteFilesToTemporaryCache(string VPCAssetName, string VPCAssetCheckSum, string VPCAssetAWSPath, byte[] fileData)
        {
            var DeviceUniqueID = RENDABEXCryptData.DeviceUniqueIdentifier;
            var ModelFilePath = ModelPath(VPCAssetName);
            var JsonFilePath = ModelJsonPath(VPCAssetName);

            if (CheckIfFileAlreadyExists(VPCAssetName) && CheckFileOnTempPathWithChecksum(VPCAssetName, VPCAssetCheckSum, VPCAssetAWSPath))
            {
                return;
            }

            // The work is given to ThreadUtils.RunThread; its second and third delegates log
            // completion or the exception message.
            ThreadUtils.RunThread(() =>
            {
                var encodedAssetData = RENDABEXCryptData.AESEncryption(fileData, DeviceUniqueID);

                File.WriteAllBytes(ModelFilePath, encodedAssetData);

                // The sidecar fields are exactly those that CheckFileOnTempPathWithChecksum
                // compares against the current asset.
                ModelCachingJson jsonDataObject = new ModelCachingJson
                {
                    FBXFileName = VPCAssetName,
                    Checksum = VPCAssetCheckSum,
                    awsPath = VPCAssetAWSPath

                };
                File.WriteAllText(JsonFilePath, JsonUtility.ToJson(jsonDataObject).ToString());

            }, () => {Debug.Log("Encode " + VPCAssetName + " Done!"); }, (ex) => { Debug.LogError("Error : " + ex.Message); });
        }

/// <summary>
/// A null result only reports an error. Otherwise it orients the model, sets shaders, caches the
/// bytes, aligns trigger layers, builds annotations from node metadata and attaches mapping
/// components. The mobile and WebGL steps at the end run in both cases.
/// </summary>
private void GameObjectLoadedCallback(GameObject loadedGameObject, string VPCAssetName,string VPCAssetCheckSum,string VPCAssetAWSPath, byte[] fileData)
{
    if (loadedGameObject != null)
    {
        //Rotating the original object to match the orientation of the unity
        Vector3 UpVector = (int)UpAxis == 0 ? new Vector3(((int)UpSign == 0 ? 1 : -1), 0, 0) : UpAxis == Axis.Y ? new Vector3(0, ((int)UpSign == 0 ? 1 : -1), 0) : new Vector3(0, 0, ((int)UpSign == 0 ? 1 : -1));
        Vector3 FrontVector = (int)frontAxis == 0 ? new Vector3(((int)frontSign == 0 ? 1 : -1), 0, 0) : frontAxis == Axis.Y ? new Vector3(0, ((int)frontSign == 0 ? 1 : -1), 0) : new Vector3(0, 0, ((int)frontSign == 0 ? 1 : -1));
        Vector3 CoordVector = (int)CoordAxis == 0 ? new Vector3(((int)CoordSign == 0 ? 1 : -1), 0, 0) : CoordAxis == Axis.Y ? new Vector3(0, ((int)CoordSign == 0 ? 1 : -1), 0) : new Vector3(0, 0, ((int)CoordSign == 0 ? 1 : -1));
        // The matrix columns are the coordinate, up and front vectors, which map the file's axes
        // onto Unity's X, Y and Z.
        Vector4 x = new Vector4(CoordVector.x, CoordVector.y, CoordVector.z, 0);
        Vector4 y = new Vector4(UpVector.x, UpVector.y, UpVector.z, 0);
        Vector4 z = new Vector4(FrontVector.x, FrontVector.y, FrontVector.z, 0);
        Vector4 w = new Vector4(0, 0, 0, 1);
        Matrix4x4 coordsMatrix = new Matrix4x4(x, y, z, w);
        // This object's rotation is cleared while the model's rotation is set and restored
        // afterwards, so the extracted rotation is applied without the parent's rotation.
        Quaternion rotation = gameObject.transform.rotation;
        gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
        loadedGameObject.transform.position = coordsMatrix.ExtractPosition();
        loadedGameObject.transform.rotation = coordsMatrix.ExtractRotation();
        // Zeroing the local position afterwards places the model at the parent's origin whatever
        // position was extracted.
        loadedGameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.rotation = rotation;

        gameObject.name = VPCAssetName;

        // SetShader runs on every renderer under the loaded object before the cache write.
        SetShader(loadedGameObject);

        // Only non-WebGL builds write the cache, matching the read in downloadFile.
        if (Application.platform != RuntimePlatform.WebGLPlayer)
        {
            //Cache the asset
            WriteFilesToTemporaryCache(VPCAssetName, VPCAssetCheckSum, VPCAssetAWSPath, fileData);
        }

        // GetComponentsInChildren includes the loaded root itself, so the root is also checked.
        foreach (Transform child in loadedGameObject.GetComponentsInChildren<Transform>())
        {
            if (triggerObjectNames.Contains(child.gameObject.name))
            {
                child.gameObject.layer = gameObject.layer;
            }

            // Only nodes carrying an AnnotType metadata entry become annotations; other metadata
            // nodes are ignored.
            if (child.GetComponent<AssimpMetadataCollection>())
            {
                var metadataCollection = child.GetComponent<AssimpMetadataCollection>();
                // Slot layout: 0 node name, 1 type, 2 content type, 3 source, 4 update rate, 5
                // reference, 6 properties lower-cased, 7 signal.
                string[] metaRecord = new string[8];
                string AnnotationRoot = "";
                if (metadataCollection.ContainsKey("AnnotType"))
                {
                    metaRecord[0] = metadataCollection.gameObject.name;
                    foreach (var data in metadataCollection)
                    {
                        switch (data.Key)
                        {
                            case "AnnotType":
                                metaRecord[1] = data.Value.MetadataValue.ToString();
                                break;
                            case "AnnotContentType":
                                metaRecord[2] = data.Value.MetadataValue.ToString();
                                break;
                            case "AnnotSource":
                                metaRecord[3] = data.Value.MetadataValue.ToString();
                                break;
                            case "AnnotUpdateRate":
                                metaRecord[4] = data.Value.MetadataValue.ToString();
                                break;
                            case "AnnotReference":
                                metaRecord[5] = data.Value.MetadataValue.ToString();
                                break;
                            case "AnnotProperties":
                                metaRecord[6] = data.Value.MetadataValue.ToString().ToLower();
                                break;
                            case "AnnotSignal":
                                metaRecord[7] = data.Value.MetadataValue.ToString();
                                break;
                            case "AnnotRoot":
                                AnnotationRoot = data.Value.MetadataValue.ToString();
                                break;
                        }
                        // Numbered references use the text after the first underscore as the sort
                        // key. A duplicate or non-numeric index throws and is logged, and the loop
                        // goes on.
                        if (data.Key.Contains("AnnotReference_"))
                        {
                            try
                            {
                                AnnotReferences.Add(int.Parse(data.Key.Split('_')[1]), data.Value.MetadataValue.ToString());
                                // With no plain AnnotReference filled yet, slot 5 takes the
                                // lowest-numbered reference collected so far. Example: if _2
                                // arrives before _1, slot 5 holds the _2 value and keeps it.
                                if (metaRecord[5] == "" || metaRecord[5] == null)
                                {
                                    metaRecord[5]=AnnotReferences.Values[0];
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Exception happened in RENDABEXNetworkLoadModel "+e.Message);
                            }
                        }
                    }

                    // Without a reference, the properties string stands in. With neither, the node
                    // is skipped and any numbered references it gathered stay in AnnotReferences.
                    if (metaRecord[0] != null && metaRecord[1] != null)
                    {
                        if (metaRecord[5] == null)
                        { 
                            if (metaRecord[6]!=null)
                            { 
                                metaRecord[5] = metaRecord[6];
                            }
                            else { continue; }
                        }
                        // Missing slots get defaults: empty content type, source "Server", update
                        // rate "0", and empty properties and signal.
                        if (metaRecord[2] == null) { metaRecord[2] = ""; }
                        if (metaRecord[3] == null) { metaRecord[3] = "Server"; }
                        if (metaRecord[4] == null) { metaRecord[4] = "0"; }
                        if (metaRecord[6] == null) { metaRecord[6] = ""; }
                        if (metaRecord[7] == null) { metaRecord[7] = ""; }
                        if (AnnotationRoot == null) { AnnotationRoot = "ADD"; }

                        // The copy is taken before Annotator gets metaRecord, and its lower-cased
                        // properties are checked for "presenter:true".
                        var newMetaRecord = new string[8];
                        metaRecord.CopyTo(newMetaRecord, 0);

                        RENDABEXAnnotationsSyncManager annotationManager = default;
                        // Presenter annotations are also spawned through the annotation sync
                        // manager of the current meeting, when one is registered for that meeting
                        // ID.
                        if (newMetaRecord[6].Contains("presenter:true") && ManagerService<RENDABEXAnnotationsSyncManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out annotationManager))
                        {
                            annotationManager.SpawnAnnotation(newMetaRecord[0], gameObject);
                        }
                        // Numbered references go to the array overload and are then cleared, so
                        // they do not carry over to the next annotated node.
                        if (AnnotReferences.Count == 0)
                        {
                            Annotator.AttachSingle(metadataCollection.gameObject, prefabSetSCO, metaRecord);
                        }
                        else
                        {
                            Annotator.AttachSingle(metadataCollection.gameObject, prefabSetSCO, metaRecord, AnnotReferences.Values.ToArray());
                            AnnotReferences.Clear();
                        }
                        // Each attached annotation opens its own progress entry under the name
                        // "Annotations".
                        RENDABEXProgressDialog.Instance.createNewProgress(this, "Annotations");
                    }
                }
            }
        }
        // Opens one media progress window while the annotation manager still has media loading.
        // The loadingWindow flag stops later models from opening a second one.
        if (RENDABEXSingleton<XR_AnnotationManager>.Instance.loadingMedia.Count > 0 && !RENDABEXSingleton<XR_AnnotationManager>.Instance.loadingWindow)
        {
            RENDABEXProgressDialog.Instance.createNewAnnotationProgress(RENDABEXSingleton<XR_AnnotationManager>.Instance.loadingMedia, "Annotation-Media " + VPCAssetName);
            RENDABEXSingleton<XR_AnnotationManager>.Instance.loadingWindow = true;
        }
        // Mapping and metadata reading both receive the asset name so their results can be tied to
        // this model.
        var component = loadedGameObject.AddComponent<ObjMapping.ObjectMapping>();
        component.StartMapping(loadedGameObject, VPCAssetName);
        var component2 = loadedGameObject.AddComponent<ReadMetaData>();
        component2.GetObjectMetadata(loadedGameObject, VPCAssetName, false);
    }
    else
    {
        // Shown in the log, the feedback area and a dialog; no cache is written or removed on this
        // path.
        Debug.LogError("Error at GameObjectLoadedCallback: loadedGameobject is null!");
        var errorString = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/FAILEDTOLOAD", "Failed to load") + ": " + VPCAssetName;

        RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(errorString, RENDABEXSystemMessageType.DownloadError);

        showMessageDialog(errorString);
    }

    // Mobile builds add a distance check to the loaded object; it is skipped when the import
    // returned null.
    if(RENDABEXPlatformHelper.IsMobilePlatform && loadedGameObject != null)
    {
        var component = loadedGameObject.AddComponent<RENDABEXCheckDistance>();
    }

    // WebGL frees memory again after the import, as it does before loadFile.
    if (Application.platform == RuntimePlatform.WebGLPlayer)
    {
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}

        /// <summary>
        /// The member order matters: the metadata callback casts numbers onto it and
        /// GameObjectLoadedCallback compares against 0.
        /// </summary>
        private enum Axis
        {
            X, Y, Z
        }
        private enum sign
        {
            plus, minus
        }

        /// <summary>
        /// Defaults used when the file gives no axis metadata. Values set by one import stay in
        /// these fields for later imports on the same component.
        /// </summary>
        private Axis UpAxis = Axis.Y;
        private sign UpSign = sign.minus;

        private Axis frontAxis = Axis.Z;
        private sign frontSign = sign.plus;

        private Axis CoordAxis = Axis.X;
        private sign CoordSign = sign.plus;

        /// <summary>
        /// Passed to TriLib as the FBX normal smoothing angle and the tangent smoothing angle.
        /// </summary>
        [Tooltip("NormalsMaxSmoothingAngle")]
        [SerializeField] private float NormalsMaxSmoothingAngle = 89f;
        [Tooltip("TangentsMaxSmoothingAngle")]
        [SerializeField] private float TangentsMaxSmoothingAngle = 45f;


        private bool existsCallback(string pFile, int fileId)
        {
            return true;
        }

        private static IEnumerable<string> ReadLineFromFile(TextReader fileReader)
        {
            using (fileReader)
            {
                while (fileReader.ReadLine() is { } line)

                    yield return line;
            }
        }

        /// <summary>
        /// Shifts the importer's progress by 0.05 so it continues after the download step.
        /// Exceptions thrown by subscribers are swallowed.
        /// </summary>
        private void progressCallback(float progress)
        {
            try
            {
                onProgressForObject?.Invoke(progress + 0.05f);
            }
            catch (Exception e)
            {

            }
        }

        private void exceptionCallback(Exception e)
        {
            Debug.LogError("Exception while loading:" + e.Message);

            onProgressForObjectDone?.Invoke();
        }

        /// <summary>
        /// Combines every renderer's bounds and moves the object up by the negative of the lowest
        /// Y. Example: min.y -0.5 raises it by 0.5.
        /// </summary>
        public void adjustModelToFloor(GameObject gop)
        {
            Bounds totalBounds = new Bounds();
            foreach (Renderer r in gop.GetComponentsInChildren<Renderer>())
            {
                // The first renderer replaces the empty starting bounds, so the origin is not
                // forced into the total.
                if (totalBounds.size == Vector3.zero)
                {
                    totalBounds = r.bounds;
                }
                else
                {
                    totalBounds.Encapsulate(r.bounds);
                }
            }
            Vector3 center = totalBounds.center;
            Vector3 extents = totalBounds.extents;
            Vector3 min = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);
            // Only the Y component changes; X and Z of the local position stay as they were.
            gop.transform.localPosition = gop.transform.localPosition + (new Vector3(0, -min.y, 0));
        }

        /// <summary>
        /// Client-only: raises the object by 2 units and sends the updated transform as asset JSON
        /// to the server.
        /// </summary>
        public void MoveObject()
        {
            if (isClient)

            {
                transform.position += new Vector3(0, 2f, 0);

                // Starts from the current synced JSON so fields other than position, rotation and
                // scale pass through unchanged.
                var asset = JsonConvert.DeserializeObject<Asset>(Asset);
                asset.Position = ApiConverter.Vector3ToDefVector(transform.position);
                asset.Rotation = ApiConverter.Vector3ToDefVector(transform.rotation.eulerAngles);
                asset.Scale = ApiConverter.Vector3ToDefVector(transform.localScale);

                // Sent as a plain string message; any change to the synced Asset has to come back
                // from the server.
                NetworkClient.Send(new RENDABEXStringMessage() {Message = asset.ToJson() }); // send only string
            }
        }

        /// <summary>
        /// Picks a blend mode per material from its name and texture, sets the shader accordingly,
        /// then applies that mode's render settings.
        /// </summary>
        private void SetShader(GameObject rootObject)
        {
            Renderer[] renderers = rootObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer renderer in renderers)
            {
                foreach (Material material in renderer.materials)
                {
                    var m_BlendMode = BlendMode.Opaque;
                    // A name holding a decimal starting with "0." encodes transparency. The number
                    // runs from "0." up to the next space.
                    if (material.name.Contains("0."))
                    {
                        var color = material.color;
                        // Example: "Glass 0.3 Mat" yields "0.3", parsed with the invariant
                        // culture.
                        if (float.TryParse((material.name.Remove(0, ((material.name.IndexOf("0."))))).Split(' ')[0],
                        NumberStyles.Any, CultureInfo.InvariantCulture, out var val))
                        {
                            // Values below 0.1 stay opaque. Otherwise alpha becomes 1 minus the
                            // value, so 0.3 gives alpha 0.7.
                            if (val >= 0.1)
                            {
                                color.a = 1 - val;
                                material.color = color;
                                m_BlendMode = BlendMode.Transparent;
                            }
                        }
                    }
                    // Materials whose name contains this marker always render as cutout.
                    if (material.name.Contains("MA_Logo_Dorriria"))
                    {
                        m_BlendMode = BlendMode.Cutout;
                    }

                    // Set before the switch; only opaque materials without a texture keep the
                    // two-sided shader.
                    material.shader = TwoSidedShader;
                    switch (m_BlendMode)
                    {
                        // A textured opaque material becomes cutout with DefaultShader, so texture
                        // alpha can clip.
                        case BlendMode.Opaque:
                            if (material.mainTexture != null)
                            {
                                m_BlendMode = BlendMode.Cutout;
                                material.shader = DefaultShader;
                            }
                            break;
                        case BlendMode.Cutout:
                            material.shader = DefaultShader;
                            break;
                        case BlendMode.Fade:
                            //this shader isn't transparent therefore we cant support fade please use transparency instead
                            break;
                        // Transparent materials use DefaultShader, and a texture turns them into
                        // cutout.
                        case BlendMode.Transparent:
                            if (material.mainTexture != null)
                            {
                                m_BlendMode = BlendMode.Cutout;
                            }
                            material.shader = DefaultShader;
                            break;
                    }
                    ChangeRenderMode(material, m_BlendMode);
                }
            }
        }

        /// <summary>
        /// SetShader never assigns Fade, though ChangeRenderMode still handles it.
        /// </summary>
        public enum BlendMode
        {
            Opaque,
            Cutout,
            Fade,
            Transparent
        }


        /// <summary>
        /// Sets surface type, render queue, blend factors, depth writes, alpha clipping and shadows
        /// for each mode, using the property names of the shader these materials use.
        /// </summary>
        private void ChangeRenderMode(Material standardShaderMaterial, BlendMode blendMode)
        {
            standardShaderMaterial.SetFloat("_QueueControl", 1.0f);
            switch (blendMode)
            {
                case BlendMode.Opaque:
                    standardShaderMaterial.SetFloat("_Surface", 0.0f);
                    standardShaderMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Geometry;
                    standardShaderMaterial.SetFloat("_ZWriteControl", 1.0f);
                    standardShaderMaterial.SetFloat("_ZWrite", 1.0f);
                    standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                    standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                    standardShaderMaterial.SetInt("_AlphaClip", 1);

                    standardShaderMaterial.SetFloat("_CastShadows", 1);
                    standardShaderMaterial.SetFloat("_ReceiveShadows", 1f);
                    standardShaderMaterial.SetShaderPassEnabled("ShadowCaster", true);

                    standardShaderMaterial.DisableKeyword("_RECEIVE_SHADOWS_OFF");
                    break;
                case BlendMode.Cutout:
                    standardShaderMaterial.SetFloat("_Surface", 1.0f);
                    // Transparent plus 100 gives queue 3100, so cutout materials draw after plain
                    // transparent ones at 3000.
                    standardShaderMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + 100;
                    standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    standardShaderMaterial.SetFloat("_ZWriteControl", 1.0f);
                    standardShaderMaterial.SetFloat("_ZWrite", 1.0f);
                    standardShaderMaterial.SetInt("_AlphaClip", 1);
                    // Pixels with alpha below 0.1 are clipped.
                    standardShaderMaterial.SetFloat("_Cutoff", 0.1f);

                    // 2 is Unity's CullMode.Back, so back faces are culled for cutout materials.
                    standardShaderMaterial.SetFloat("_Cull", 2);

                    standardShaderMaterial.SetFloat("_CastShadows", 0);
                    standardShaderMaterial.SetShaderPassEnabled("ShadowCaster", false);

                    standardShaderMaterial.EnableKeyword("_ALPHATEST_ON");
                    standardShaderMaterial.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    break;
                case BlendMode.Fade:
                    standardShaderMaterial.SetFloat("_Surface", 1.0f);
                    standardShaderMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                    standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    standardShaderMaterial.SetFloat("_ZWriteControl", 0.0f);
                    standardShaderMaterial.SetFloat("_ZWrite", 0.0f);
                    standardShaderMaterial.SetInt("_AlphaClip", 0);

                    standardShaderMaterial.SetFloat("_CastShadows", 0);
                    standardShaderMaterial.SetShaderPassEnabled("ShadowCaster", false);

                    standardShaderMaterial.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    break;
                case BlendMode.Transparent:
                    standardShaderMaterial.SetFloat("_Surface", 1.0f);
                    standardShaderMaterial.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                    standardShaderMaterial.SetFloat("_SrcBlend", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    standardShaderMaterial.SetFloat("_DstBlend", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    standardShaderMaterial.SetFloat("_ZWriteControl", 0.0f);
                    standardShaderMaterial.SetFloat("_ZWrite", 0.0f);
                    standardShaderMaterial.SetInt("_AlphaClip", 0);

                    standardShaderMaterial.SetFloat("_CastShadows", 0);
                    standardShaderMaterial.SetShaderPassEnabled("ShadowCaster", false);

                    standardShaderMaterial.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
                    break;
            }
        }

        private void removeDoorCollieder(GameObject root)
        {
            foreach (Transform child in root.GetComponentsInChildren<Transform>())
            {
                var name = child.gameObject.name.ToLower();
                if (name.Contains("door"))
                {
                    foreach (Collider collider in child.gameObject.GetComponentsInChildren<Collider>())
                    {
                        collider.enabled = false;
                    }
                }
            }
        }

        //*****************Marker********************//
        private void onRENDABEXUpdateMarker(NetworkConnection conn, RENDABEXUpdateMarker message)
        {
            // Runs on the server. The synced marked object and flag are updated together: a null
            // object clears the flag.
            marketObject = message.markerObject;

            if (message.markerObject == null)
            {
                hasBeenMarked = false;
            }
            else
            {
                hasBeenMarked = true;
            }
            Debug.Log("Update über markierte Objecte erhalten " + (message.markerObject != null ? message.markerObject.name : "null"));
        }

        /// <summary>
        /// Client-to-server commands that set the synced marker state directly.
        /// </summary>
        [Command] public void Cmd_UpdateHasBeenMarked(bool value) { hasBeenMarked = value; }

        [Command] public void Cmd_UpdateMarkedObject(GameObject game) { marketObject = game; }


        
        /// <summary>
        /// A scale with Y equal to 0 is reset to one every frame, so the object cannot stay
        /// flattened.
        /// </summary>
        private void Update()
        {
            if (transform.localScale.y == 0)
            {
                transform.localScale = Vector3.one;
            }
        }

        /// <summary>
        /// The done event fires first in case the object is destroyed mid-load, so listeners can
        /// close its progress entry.
        /// </summary>
        private void OnDestroy()
        {
            //if called before loading has been completed
            onProgressForObjectDone?.Invoke();
            // Stops the download coroutine so it cannot go on to loadFile after destruction.
            StopAllCoroutines();

            foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>())
            {
                foreach(Material material in renderer.materials)
                {
                    try
                    {
                        // Only materials without a main texture are destroyed, one by one, with
                        // each failure logged separately.
                        if(material.mainTexture == null)
                        {
                            Destroy(material);
                        }
                    }
                    catch(Exception e)
                    {
                        Debug.LogError("Error at delete Material : " + e.Message);
                    }
                }
            }

             // delete memory data
            foreach (MeshFilter filter in gameObject.GetComponentsInChildren<MeshFilter>())
            {
                if (filter.mesh != null)
                {
                    Destroy(filter.mesh);
                }
            }
            // Unloads unused assets and collects garbage once the meshes and materials are
            // released.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        /// <summary>
        /// Support function for ShowMesssageDialog
        /// </summary>
        /// <param name="Text"> variable containing content</param>
        private void showMessageDialog(string Text)
        {
            // The temporary object links the dialog to the cursor manager, which may be absent;
            // the null-conditional calls then do nothing.
            GameObject DialogObject = new GameObject("DialogObject_LoadModels");
            RENDABEXSingleton<RENDABEXCursorManager>.Instance?.ShowNewDialog(DialogObject);

            // The confirm and cancel callbacks do the same thing: hide the dialog, destroy the
            // temporary object and restore UI raycasting.
            RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", Text, "OK", () =>
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.HideDialog(DialogObject);
                Destroy(DialogObject);
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.RaycastUI();
            }, () =>
            {
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.HideDialog(DialogObject);
                Destroy(DialogObject);
                RENDABEXSingleton<RENDABEXCursorManager>.Instance?.RaycastUI();
            });
        }

        /// <summary>
        /// Duplicates are not checked, so adding the same object twice stores it twice.
        /// </summary>
        public void AddObject(GameObject gop)
        {
            annotationObjs.Add(gop);
        }

        public void RemoveObject(GameObject gop)
        {
            // Remove takes out only the first match.
            if(annotationObjs.Contains(gop))
                annotationObjs.Remove(gop);
        }

        /// <summary>
        /// Destroys each object through NetworkServer.Destroy, then clears the list.
        /// </summary>
        public void DeleteAndRemoveAllObjects()
        {
            var count = annotationObjs.Count;
            for (int i = 0; i < count; i++)
            {
                NetworkServer.Destroy(annotationObjs[i]);
            }

            annotationObjs.Clear();
        }

        public bool ContainsObject(GameObject gop)
        {
            return annotationObjs.Contains(gop);
        }

        /// <summary>
        /// Linear search by GameObject name; the first match returns true.
        /// </summary>
        public bool ContainsObject(string name)
        {
            foreach (var gop in annotationObjs)
            {
                if (gop.name == name)
                    return true;
            }
            return false;
        }

        #region IAssetToBase

        /// <summary>
        /// Sends the load to clients, then parses locally so the server-side fields match the JSON.
        /// </summary>
        public void LoadAsset(string assetJsonString)
        {
            RpcLoadAsset(assetJsonString);

            AssetStringChanged("", assetJsonString);
        }

        /// <summary>
        /// Sends the update to clients, then refreshes the server-side fields without loading a
        /// model.
        /// </summary>
        public void UpdateAsset(string assetJsonString)
        {
            RpcUpdateAsset(assetJsonString);

            AssetStringChanged("", assetJsonString);
        }

        #endregion
    }
}
