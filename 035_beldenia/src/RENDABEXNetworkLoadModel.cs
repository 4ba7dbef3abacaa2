/*
 * Loads a 3D model on each client from a JSON asset description that the server syncs or sends by
 * RPC, and builds its annotations. LoadModelWithTrilib deserializes the description. Placeholder
 * assets (Id above 22000) are only renamed and announced. Other assets go to the downloadFile
 * coroutine, which tries the encrypted local cache, downloads if needed, waits for a free progress
 * slot and for input to be in game mode, and then calls loadFile. loadFile passes the bytes to
 * TriLib; a metadata callback records axis and scale fields that GameObjectLoadedCallback then
 * reads to orient the model, set shaders, write the cache and attach annotations. The progress
 * events report each stage, and static helpers resolve "URL#n" references to the URL of loaded
 * placeholder number n.
 */
using Lean.Localization;
using Mirror;
using beldenia.XR_MediaAnnotations;
using Newtonsoft.Json;
using ObjMapping;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TriLib;
using TriLib.Extensions;
using TriLib.Simple.Simulation;
using RENDABEX;
using RENDABEX.I4.UI.Dialogs;
using UnityEngine;
using UnityEngine.Networking;



using VPC_Service_API.Model;

/// <summary>
/// Implements IProgressLoad so that downloadFile can register this instance with
/// RENDABEXProgressDialog.createNewProgress; the two progress events below carry its progress
/// values and its completion.
/// </summary>
public class RENDABEXNetworkLoadModel : NetworkBehaviour, IProgressLoad
{
    #region Variables
    //Deligate Definitions
    public delegate void AssetUpdate();
    //Event Definitions
    public static event AssetUpdate AssetInfoUpdate;
    private Queue<LOD> preLodGroup = new Queue<LOD>();
    public event RENDABEXProgressForObject onProgressForObject;
        /// <summary>
        /// Collects "AnnotReference_N" values for the metadata node being scanned, keyed by N;
        /// being sorted, Values[0] is the lowest index. It is cleared once the node's references
        /// are handed to the annotator.
        /// </summary>
        private SortedList<int, string> annotReferences = new SortedList<int, string>();

    /// <summary>
    /// Objects registered through AddAnnotationObj; DestroyAnnoObjs destroys them across the
    /// network and empties the list.
    /// </summary>
    private List<GameObject> annotationObjs = new List<GameObject>();
    public event RENDABEXProgressForObjectDone onProgressForObjectDone;

    /// <summary>
    /// JSON of a VPC Asset; every load path deserializes it again rather than keeping a parsed
    /// copy.
    /// </summary>
    [SyncVar] // <-- From Mirror ( supports: int, float, string, Vector3, ...)
    public string Asset;

    /// <summary>
    /// Cache files live in Application.temporaryCachePath, named after the asset: the encrypted
    /// model bytes use this ending and the checksum record uses the JSON ending below.
    /// </summary>
    private const string ENCODEDMODELFILEENDING = ".csgmodel";
    private const string MODELFILEJSONENDING = ".csgjson";

    /// <summary>
    /// Assigned by SetShader to cutout, textured opaque and transparent materials; TwoSidedShader
    /// is used for every other material.
    /// </summary>
    [SerializeField]
    private Shader DefaultShader = null;

    [SerializeField]
    private Shader TwoSidedShader = null;

    [SerializeField]
    private GameObject LightPrefab = null;

    [SerializeField]
    private GameObject ProgressBarPrebfab = null;

    [SerializeField]
    private beldenia.XR_MediaAnnotations.Core.PrefabSetSCO prefabSetSCO = null;

    /// <summary>
    /// Written only on the server (marker handler or commands), so Mirror pushes changes to
    /// clients.
    /// </summary>
    [SyncVar] // <-- From Mirror ( supports: int, float, string, Vector3, ...)
    private bool hasBeenMarked = false;

    [SyncVar] // <-- From Mirror ( supports: int, float, string, Vector3, ...)
    private GameObject marketObject = null;

    Stack<Transform> LODs;
    string[] LODsName;
    int LODIndex;
    LODGroup currentLODGroup;

    /// <summary>
    /// Rewired player 0, fetched in Start or lazily in downloadFile, and only used while XR is off
    /// or in an editor.
    /// </summary>
    private Rewired.Player player;

    /// <summary>
    /// Any node in a loaded model with one of these exact names takes this object's layer.
    /// </summary>
    private string[] triggerObjectNames = new string[]{"InfoTrigger_01" ,"InfoTrigger_02" ,"InfoTrigger_03" ,"InfoTrigger_04" ,"InfoTrigger_05" ,
        "InfoTrigger_06" ,"InfoTrigger_07" ,"InfoTrigger_08" ,"InfoTrigger_09" ,"InfoTrigger_10" ,"InfoTrigger_11","OBJ_111058","OBJ_104346","OBJ_110026","OBJ_110284"};

    private enum Axis {X,Y,Z};
    private enum sign {plus,minus};
    private bool developmentVersion = false;
    /// <summary>
    /// Defaults used when the file has no axis metadata; the metadata callback in loadFile
    /// overwrites them and GameObjectLoadedCallback reads them. CoordAxis and CoordSign default to
    /// X and plus.
    /// </summary>
    Axis UpAxis = Axis.Y;
    sign UpSign = sign.minus;
    Axis frontAxis = Axis.Z;
    sign frontSign = sign.plus;
    Axis CoordAxis;
    sign CoordSign;

    /// <summary>
    /// Passed to TriLib as the maximum smoothing angles for generated normals and tangents.
    /// </summary>
    [SerializeField, Tooltip("NormalsMaxSmoothingAngle")]
    private float NormalsMaxSmoothingAngle = 89f;
    [SerializeField, Tooltip("TangentsMaxSmoothingAngle")]
    private float TangentsMaxSmoothingAngle = 45f;

    #region Client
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

    [ClientRpc]
    public void RpcUpdateAsset(string asset)
    {
        if (!string.IsNullOrEmpty(asset))
        {
            Asset = asset;
        }

        if (!string.IsNullOrEmpty(Asset))
        {
            try
            {
                // Parses the argument, not the stored Asset; a parse failure is caught below and
                // only logged.
                Asset VPCAsset = JsonConvert.DeserializeObject<Asset>(asset);
                if (VPCAsset.Id > 22000)
                {
                    if (AssetInfoUpdate != null)
                    {
                        AssetInfoUpdate();
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Error at deserialize Asset Object : " + e.Message);
            }

        }
    }
    #endregion Client

    #endregion Variables

    public override void OnStartClient()
    {
        base.OnStartClient();

        if (!string.IsNullOrEmpty(Asset))
        {
            LoadModelWithTrilib(Asset);
        }
    }

    #region UnityMethods

    private void Start()
    {
        try
        {
            // Player 0 is only fetched for non-XR runs or editors, matching the wait condition in
            // downloadFile.
            if (isClient)
            {
                if (!UnityEngine.XR.XRSettings.enabled
                    || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor
                    || UnityEngine.Application.platform == RuntimePlatform.LinuxEditor)
                {
                    this.player = Rewired.ReInput.players.GetPlayer(0);
                }
            }
            // Every instance replaces the same server message handler, so the most recently
            // started instance receives marker updates.
            NetworkServer.ReplaceHandler<RENDABEXUpdateMarker>(onRENDABEXUpdateMarker, false);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Error at Start LoadModel: " + e.Message);
        }

    }
    #endregion UnityMethods

    #region Methods

    #region GetFunctions

    public static RENDABEXNetworkLoadModel getPlaceholderAssets(int placeholderID)
    {
        // Finds the first tagged object whose Asset Id is 22000 plus placeholderID, e.g.
        // placeholderID 5 matches Id 22005; returns null when none matches.
        GameObject[] allObjects = GameObject.FindGameObjectsWithTag("RENDABEXModel");

        foreach (GameObject gameObject in allObjects)
        {
            RENDABEXNetworkLoadModel temp = gameObject.GetComponent<RENDABEXNetworkLoadModel>();
            if (temp != null)
            {
                Asset tempAsset = JsonConvert.DeserializeObject<Asset>(temp.Asset);
                if (tempAsset.Id > 22000)
                {
                    if (tempAsset.Id - 22000 == placeholderID)
                    {
                        return temp;
                    }
                }
            }
        }

        return null;
    }

    public static string getURLFromAsset(string assetAsString)
    {
        Asset tempAsset = JsonConvert.DeserializeObject<Asset>(assetAsString);
        return tempAsset.StgPreSgnPath;
    }

    /// <summary>
    /// Resolves "URL#n" to the URL of placeholder n, e.g. "URL# 7 " becomes "7" after the prefix is
    /// removed and trimmed, then maps to the asset with Id 22007. If parsing fails or no such
    /// placeholder is loaded, the input comes back unchanged. Because Contains is used, "abcURL#7"
    /// becomes "abc7", which fails to parse.
    /// </summary>
    public static string getURLorPlaceholderURL(string URLorPlaceholderName, AssetUpdate PlaceholderUpdateCallback = null)
    {
        string returnValue = URLorPlaceholderName;
        if (URLorPlaceholderName.Contains("URL#"))
        {
            // The callback is subscribed before the lookup and on every matching call, so the
            // caller is notified when a placeholder arrives later, even if the lookup fails now.
            AssetInfoUpdate += PlaceholderUpdateCallback;
            int placeholderID = 0;
            bool wasParsing = System.Int32.TryParse(URLorPlaceholderName.Replace("URL#", "").Trim(), out placeholderID);
            if (wasParsing)
            {
                RENDABEXNetworkLoadModel placeholderAssets = RENDABEXNetworkLoadModel.getPlaceholderAssets(placeholderID);
                if (placeholderAssets != null)
                {
                    string placeholderURL = RENDABEXNetworkLoadModel.getURLFromAsset(placeholderAssets.Asset);
                    returnValue = placeholderURL;
                }
            }
        }

        return returnValue;
    }
    #endregion GetFunctions

    #region LOADING
    private void LoadModelWithTrilib(string asset)
    {
        // The server never builds the model; only clients load geometry.
        if (isServer)
        {
            return;
        }

        Asset VPCAsset = JsonConvert.DeserializeObject<Asset>(asset);

        if (VPCAsset.Id > 22000)
        {

            UnityEngine.Debug.Log("Got Placeholder Asset: " + asset);
            // For a placeholder, only the object name (e.g. Id 22003 gives "Placholder_3") and the
            // AssetInfoUpdate event change.
            this.gameObject.name = "Placholder_" + (VPCAsset.Id - 22000).ToString();
            if (AssetInfoUpdate != null) AssetInfoUpdate();
            return;
        }

        string url = VPCAsset.StgPreSgnPath;

        // Mode 0 downloads with a Basic authorization header, modes 1 and 2 without one; any other
        // mode loads nothing.
        switch (VPCAsset.Mode)
        {
            case 0:
                StartCoroutine(downloadFile(VPCAsset, true));
                break;
            case 1:
            case 2:
                StartCoroutine(downloadFile(VPCAsset, false));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Check if temporary Files localized for given Asset
    /// </summary>
    /// <param name="VPCAsset">Asset to check for Tempfiles</param>
    /// <returns></returns>
    private bool CheckIfFileAlreadyExists(Asset VPCAsset)
    {
        // A cache hit needs both the model file and its JSON record; either one alone counts as
        // absent.
        string FilePath = ModelPath(VPCAsset.Name);

        string JsonFilePath = ModelJsonPath(VPCAsset.Name);
        if (File.Exists(FilePath) && File.Exists(JsonFilePath))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Expects the JSON record to exist, since ReadAllText would throw otherwise, so callers check
    /// CheckIfFileAlreadyExists first. The cache is valid only when both the stored checksum and
    /// the stored relative storage path equal the asset's; otherwise both cache files are deleted
    /// before false is returned.
    /// </summary>
    private bool CheckFileOnTempPathWithChecksum(Asset VPCAsset)
    {
        string FilePath = ModelPath(VPCAsset.Name);
        string JSONString = File.ReadAllText(ModelJsonPath(VPCAsset.Name));
        ModelCachingJson CachedObject = JsonUtility.FromJson<ModelCachingJson>(JSONString);

        if (CachedObject != null)
        {
            if (string.Compare(CachedObject.Checksum, VPCAsset.StgChecksum) == 0
                && string.Compare(CachedObject.awsPath, VPCAsset.StgRelPath) == 0)
            {
                return true;
            }
        }

        RemoveTempDataForAsset(VPCAsset);
        return false;
    }

    private void RemoveTempDataForAsset(Asset VPCAsset)
    {
        string FilePath = ModelPath(VPCAsset.Name);

        string JsonFilePath = ModelJsonPath(VPCAsset.Name);

        File.Delete(FilePath);
        File.Delete(JsonFilePath);
    }

    /// <summary>
    /// Returns null if reading or decrypting fails, which makes downloadFile fall back to a network
    /// download.
    /// </summary>
    private byte[] LoadFileFromTemp(Asset VPCAsset)
    {
        byte[] tempArray2 = null;
        try
        {

            tempArray2 = RENDABEXCryptData.AESDecryption(File.ReadAllBytes(ModelPath(VPCAsset.Name)), "");
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Error at Decrypt file : " + e.Message);
        }
        return tempArray2;
    }

    /// <summary>
    /// Coroutine for one asset: progress entry, cache lookup, URL adjustment, waiting for a
    /// download slot, HTTP download when the cache gave nothing, waiting for game input mode, then
    /// loadFile. An HTTP error ends it early and raises onProgressForObjectDone.
    /// </summary>
    private IEnumerator downloadFile(Asset VPCAsset, bool SSL)
    {

        string url = VPCAsset.StgPreSgnPath;


        // Create a customized wait for one second yield instruction
        WaitForSeconds waitForOneSecond = new WaitForSeconds(1);

        try
        {
            // A failure to create the progress bar is only logged; loading continues without it.
            RENDABEXProgressDialog.Instance.createNewProgress(this, VPCAsset.Name);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Error at create ProgressBar: " + e.Message);
        }

        // Two frames pass between creating the progress entry and the synchronous cache work.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        byte[] FileData = null;
        try
        {
            // iOS never reads from the cache, and GameObjectLoadedCallback never writes it there.
            if (Application.platform != RuntimePlatform.IPhonePlayer && CheckIfFileAlreadyExists(VPCAsset))
            {
                if (CheckFileOnTempPathWithChecksum(VPCAsset))
                {
                    string text = string.Format(LeanLocalization.GetTranslationText("FEEDBACK/LOADFROMTEMP", "Load {0} from cache"), VPCAsset.Name);
                    RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(text, 3);
                    FileData = LoadFileFromTemp(VPCAsset);

                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Error on Load from cache : " + e.Message);
        }

        if (RENDABEXNetworkManager.RENDABEXSingelton != null)
        {
            string networkAddress = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
            developmentVersion = RENDABEXNetworkManager.RENDABEXSingelton.isDevelopmentVersion;
        }
        if (RENDABEXNetworkManager.RENDABEXSingelton != null && !RENDABEXNetworkManager.RENDABEXSingelton.noSSL)
        {
            if (VPCAsset.Mode == 1 && !VPCAsset.StgPreSgnPath.Contains("https"))
            {
                url = VPCAsset.StgPreSgnPath.Replace("http", "https");
            }
        }

        // Waits each frame while the dialog's ProgressCount is at or above the limit (2, or 1 on
        // iPhone), so few loads run at once.
        int MaxDownloadCount = 2;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            MaxDownloadCount = 1;
        }

        while (RENDABEXProgressDialog.Instance.ProgressCount >= MaxDownloadCount)
        {
            yield return null;
        }
        // Progress runs 0.01 here, 0.05 once bytes are ready, and then TriLib's value plus 0.05
        // through progressCallback.
        if (onProgressForObject != null)
        {
            onProgressForObject.Invoke(0.01f);
        }
        // Only downloads when the cache gave no bytes, including when decryption returned null.
        if (FileData == null)
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            if (SSL)
            {
                string authentificationc = authenticate(VPCAsset.StgCredentials.User, VPCAsset.StgCredentials.Pass);
                www.SetRequestHeader("AUTHORIZATION", authentificationc);

            }

            // Send the request and wait for it to finish
            UnityWebRequestAsyncOperation uwr = www.SendWebRequest();

            // Wait until the download has finished
            while (!uwr.isDone && www.result != UnityWebRequest.Result.ConnectionError && www.result != UnityWebRequest.Result.DataProcessingError && www.result != UnityWebRequest.Result.ProtocolError)
            {
                yield return null;
            }

            if (www.result == UnityWebRequest.Result.ConnectionError
                || www.result == UnityWebRequest.Result.DataProcessingError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                UnityEngine.Debug.LogError(www.error);
                try
                {
                    string text = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}");
                    // Connection errors are described from the error string, while protocol and
                    // data errors are described from the HTTP response code.
                    if (www.result == UnityWebRequest.Result.ConnectionError)
                    {
                        text = string.Format(text, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(www.error));
                    }
                    else
                    {
                        text = string.Format(text, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(www.responseCode));
                    }

                    RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(text, 3);
                    // Raises the done event so listeners learn that this load ended, since yield
                    // break below means no model will be built.
                    if (onProgressForObjectDone != null)
                    {
                        onProgressForObjectDone();
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Error: " + e.Message);
                }


                www.Dispose();

                yield break;
            }


            FileData = www.downloadHandler.data;
            www.Dispose();
        }
        
        string loadThis = Application.temporaryCachePath + Path.DirectorySeparatorChar + Path.GetRandomFileName();

        if (onProgressForObject != null)
        {
            onProgressForObject.Invoke(0.05f);
        }


        // Outside XR, or in an editor, loading waits in one-second steps until the Rewired rule
        // set tagged "GAME" is enabled.
        if (!UnityEngine.XR.XRSettings.enabled
                    || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor
                    || UnityEngine.Application.platform == RuntimePlatform.LinuxEditor)
        {
            if (this.player == null)
            {
                this.player = Rewired.ReInput.players.GetPlayer(0);
            }
            while (!this.player.controllers.maps.mapEnabler.ruleSets.Find(item => item.tag == "GAME").enabled)
            {

                yield return waitForOneSecond;
            }
        }

        // On iPhone, frees unused assets and collects garbage, then waits three frames so memory
        // is released before TriLib allocates the model.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
        }

        loadFile(loadThis, VPCAsset, FileData);

    }



    /// <summary>
    /// Builds a Basic authorization header, e.g. "u" and "p" give "u:p", whose Base64 form makes
    /// "Basic dTpw". Characters outside ISO-8859-1 are encoded as '?'.
    /// </summary>
    string authenticate(string username, string password)
    {
        string auth = username + ":" + password;
        auth = Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(auth));
        auth = "Basic " + auth;
        return auth;
    }

    /// <summary>
    /// Loads the model bytes as children of this object with TriLib. Metadata updates the axis and
    /// scale fields, and the success and error callbacks both raise onProgressForObjectDone,
    /// refresh the marker list and dispose the loader. The loadPath argument is not read.
    /// </summary>
    void loadFile(string loadPath, Asset VPCAsset, byte[] fileData)
    {

        AssetLoaderAsync assetLoader = new AssetLoaderAsync();
        string AssetName = VPCAsset.Name;
        try
        {

            AssetLoaderOptions LoaderOptions = AssetLoaderOptions.CreateInstance();
            LoaderOptions.GenerateMeshColliders = (true);
            LoaderOptions.AddAssetUnloader = true;
            LoaderOptions.AutoPlayAnimations = true;
            
            LoaderOptions.MaterialTransparencyMode = MaterialTransparencyMode.Disabled;
            LoaderOptions.UseOriginalPositionRotationAndScale = true;
            LoaderOptions.Use32BitsIndexFormat = true;
            LoaderOptions.AdvancedConfigs.Add(AssetAdvancedConfig.CreateConfig(TriLib.AssetAdvancedPropertyClassNames.AI_CONFIG_PP_GSN_MAX_SMOOTHING_ANGLE, NormalsMaxSmoothingAngle));
            LoaderOptions.AdvancedConfigs.Add(AssetAdvancedConfig.CreateConfig(TriLib.AssetAdvancedPropertyClassNames.AI_CONFIG_PP_CT_MAX_SMOOTHING_ANGLE, TangentsMaxSmoothingAngle));

                LoaderOptions.DontLoadAnimations = true;
            LoaderOptions.DontLoadLights = false;

            /* 
             * THE FOLLOWING FILE INFORMATION MUST BE PROCESSED
             */
            assetLoader.OnMetadataProcessed += (metadataType, metadataIndex, metadataKey, metadataValue) =>
             {
                 // Axis values arrive as numbers and are cast to Axis: 0 is X, 1 is Y, 2 is Z. For
                 // the sign keys only exactly 1 means plus; any other value, such as -1, means
                 // minus.
                 if (metadataKey == "UpAxis")
                 {
                     UpAxis = (Axis)System.Convert.ToSingle(metadataValue);
                 }
                 if (metadataKey == "UpAxisSign")
                 {
                     UpSign = System.Convert.ToSingle(metadataValue) == 1 ? sign.plus : sign.minus;
                 }
                 if (metadataKey == "FrontAxis")
                 {
                     frontAxis = (Axis)System.Convert.ToSingle(metadataValue);
                 }
                 if (metadataKey == "FrontAxisSign")
                 {
                     frontSign = System.Convert.ToSingle(metadataValue) == 1 ? sign.plus : sign.minus;
                 }
                 if (metadataKey == "CoordAxis")
                 {
                     CoordAxis = (Axis)System.Convert.ToSingle(metadataValue);
                 }
                 if (metadataKey == "CoordAxisSign")
                 {
                     CoordSign = System.Convert.ToSingle(metadataValue) == 1 ? sign.plus : sign.minus;
                 }
                 if (metadataKey == "UnitScaleFactor")
                 {
                     var setModelScale = System.Convert.ToSingle(metadataValue);

                     // A factor other than 1 is divided by 100, e.g. 2.54 gives 0.0254 and 100
                     // gives 1; a factor of 1 stays 1.
                     if (setModelScale != 1)
                     {
                         LoaderOptions.Scale = setModelScale / 100;
                     }
                     else
                     {
                         LoaderOptions.Scale = setModelScale;
                     }
                 }
             };

            // The bytes are always parsed with the "fbx" format hint, whatever the asset's type.
            assetLoader.LoadFromMemoryWithTextures(fileData, "fbx", LoaderOptions, gameObject, (loadedGameObject) =>
            {

                // Runs before the done event, so orientation, shaders, caching and annotations are
                // finished when listeners hear of completion.
                GameObjectLoadedCallback(loadedGameObject, VPCAsset, fileData);

                if (onProgressForObjectDone != null)
                {
                    onProgressForObjectDone();
                }

                if (loadedGameObject != null)
                {
                    loadedGameObject.transform.root.gameObject.AddComponent<RENDABEXSpawnedObjectStates>();
                }

                RENDABEXHighligthStructs.instance.GetMarketList();

                assetLoader.Dispose();
            }
                , null, null, null,
                progressCallback,
                (e) =>
                {
                    UnityEngine.Debug.LogError("Exception while loading:" + e.Message);
                    string text = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/LOADING", "Exception while loading") + ": " + AssetName;
                    RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(text, 5);
                    showMessageDialog(text);

                    if (onProgressForObjectDone != null)
                    {
                        onProgressForObjectDone();
                    }

                    RENDABEXHighligthStructs.instance.GetMarketList();
                    // Deletes the cache files after a load error, so bad cached bytes are
                    // downloaded fresh next time.
                    if (CheckIfFileAlreadyExists(VPCAsset))
                    {
                        RemoveTempDataForAsset(VPCAsset);
                    }
                    assetLoader.Dispose();
                });
        }
        catch (System.Exception e)
        {
            // Catches exceptions thrown while setting up or starting the load, as opposed to
            // errors TriLib reports through the callback above.
            UnityEngine.Debug.LogError("Exception while loading:" + e.Message);
            string text = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/LOADING", "Exception while loading") + ": " + AssetName;
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(text, 5);
            showMessageDialog(text);

        }
    }

    #region Caching
    private string ModelPath(string AssetName)
    {
        // E.g. asset name "Pump" gives "<temporaryCachePath>/Pump.csgmodel"; names are used
        // unchanged, so assets with the same name share cache files.
        string tempModelPath = Path.Combine(Application.temporaryCachePath, AssetName + ENCODEDMODELFILEENDING);
        return tempModelPath;
    }

    private string ModelJsonPath(string AssetName)
    {
        string tempModelPath = Path.Combine(Application.temporaryCachePath, AssetName + MODELFILEJSONENDING);
        return tempModelPath;
    }

    private void WriteFilesToTemporaryCache(Asset VPCAsset, byte[] fileData)
    {
        // Values are read here, on the calling thread, so the worker closure below only uses
        // captured strings and bytes.
        string DeviceUniqueID = RENDABEXCryptData.DeviceUniqueIdentifier;
        string ModelFilePath = ModelPath(VPCAsset.Name);
        string JsonFilePath = ModelJsonPath(VPCAsset.Name);

        // A valid cache is left alone; a stale one is deleted by CheckFileOnTempPathWithChecksum
        // before being rewritten.
        if (CheckIfFileAlreadyExists(VPCAsset))
        {
            if (CheckFileOnTempPathWithChecksum(VPCAsset))
            {
                return;
            }
        }
        // Encryption and file writes run on a worker thread. The model file is written before the
        // JSON record, so an interrupted write leaves no record and CheckIfFileAlreadyExists
        // treats the cache as absent.
        ThreadUtils.RunThread(
    () =>
    {

        var DTime1 = DateTime.Now;
        var byteArray = RENDABEXCryptData.AESEncryption(fileData, DeviceUniqueID);
        TimeSpan elapsed = System.DateTime.Now.Subtract(DTime1);
        File.WriteAllBytes(ModelFilePath, byteArray);

        ModelCachingJson TempObject = new ModelCachingJson();

        TempObject.FBXFileName = VPCAsset.Name;
        TempObject.Checksum = VPCAsset.StgChecksum;
        TempObject.awsPath = VPCAsset.StgRelPath;

        string JSONString = JsonUtility.ToJson(TempObject);

        File.WriteAllText(JsonFilePath, JSONString.ToString());
    },
    () =>
    {
        UnityEngine.Debug.Log("Encode " + VPCAsset.Name + " Done!");

    },
    (e) =>
    {
        UnityEngine.Debug.Log("Error : " + e.Message);

    });
    }

    #endregion Caching

    /// <summary>
    /// Runs after TriLib finishes. It orients the model from the metadata axes, renames this
    /// object, sets shaders, caches the bytes outside iPhone, adjusts trigger layers, turns
    /// annotation metadata into annotations, then starts object mapping and metadata reading. A
    /// null model only produces an error message.
    /// </summary>
    private void GameObjectLoadedCallback(GameObject loadedGameObject, Asset VPCAsset, byte[] fileData)
    {

        if (loadedGameObject != null)
        {

            Vector3 A,B,C;
            // Turns each axis/sign pair into a unit vector, e.g. the defaults give up A=(0,-1,0),
            // front B=(0,0,1) and coordinate C=(1,0,0).
            A = UpAxis == Axis.X ? new Vector3(UpSign == sign.plus ? 1 : -1, 0, 0) : UpAxis == Axis.Y ?
                new Vector3(0, UpSign == sign.plus ? 1 : -1, 0) : new Vector3(0, 0, UpSign == sign.plus ? 1 : -1);
            B = frontAxis == Axis.X ? new Vector3(frontSign == sign.plus ? 1 : -1, 0, 0) : frontAxis == Axis.Y ?
                new Vector3(0, frontSign == sign.plus ? 1 : -1, 0) : new Vector3(0, 0, frontSign == sign.plus ? 1 : -1);
            C = CoordAxis == Axis.X ? new Vector3(CoordSign == sign.plus ? 1 : -1, 0, 0) : CoordAxis == Axis.Y ?
                new Vector3(0, CoordSign == sign.plus ? 1 : -1, 0) : new Vector3(0, 0, CoordSign == sign.plus ? 1 : -1);
            Vector4 M1 = new Vector4(C.x, C.y, C.z, 0);
            Vector4 M2 = new Vector4(A.x, A.y, A.z, 0);
            Vector4 M3 = new Vector4(B.x, B.y, B.z, 0);
            Vector4 M4 = new Vector4(0, 0, 0, 1);
            // The Vector4 constructor takes columns, so the columns are C, A, B, and the fourth
            // column has no translation.
            Matrix4x4 commonMatrix = new Matrix4x4(M1,M2,M3,M4);
            Quaternion spawn = gameObject.transform.rotation;
            // The parent's rotation is zeroed so the extracted rotation applies relative to an
            // unrotated parent; restoring it afterwards turns the model with the spawn rotation.
            gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            loadedGameObject.transform.position = MatrixExtensions.ExtractPosition(commonMatrix);
            loadedGameObject.transform.rotation = MatrixExtensions.ExtractRotation(commonMatrix);
            // Resets the position so only the extracted rotation stays on the loaded object.
            loadedGameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.rotation = spawn;

            this.gameObject.name = VPCAsset.Name;
            SetShader(loadedGameObject);

            if (UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer)
            {
                WriteFilesToTemporaryCache(VPCAsset, fileData);
            }

            Transform[] ABSets = loadedGameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in ABSets)
            {
                if (triggerObjectNames.Contains(child.gameObject.name))
                {
                    child.gameObject.layer = this.gameObject.layer;
                }

                // Only nodes whose metadata has an "AnnotType" key become annotations; the other
                // keys fill the slots described below.
                if (child.GetComponent<AssimpMetadataCollection>())
                {

                    AssimpMetadataCollection temp = child.GetComponent<AssimpMetadataCollection>();
                    string[] values = new string[8]; //0=ObjectName; 1=AnnotType; 2=AnnotContentType; 3=AnnotSource; 4=AnnotUpdateRate; 5=AnnotReference; 6=AnnotProperties; 7=signal
                   

                    string changeLight = "";

                    if (temp.ContainsKey("AnnotType"))
                    {


                        values[0] = temp.gameObject.name;
                        foreach (KeyValuePair<string, AssimpMetadata> pair in temp)
                        {
                            
                                if (pair.Key == "AnnotType")
                                {
                                    values[1] = pair.Value.MetadataValue.ToString();
                                }
                                if (pair.Key == "AnnotContentType")
                                {
                                    values[2] = pair.Value.MetadataValue.ToString();
                                }
                                if (pair.Key == "AnnotSource")
                                {
                                    values[3] = pair.Value.MetadataValue.ToString();
                                }
                                if (pair.Key == "AnnotUpdateRate")
                                {
                                    values[4] = pair.Value.MetadataValue.ToString();
                                }
                                if (pair.Key == "AnnotReference")
                                {
                                    values[5] = pair.Value.MetadataValue.ToString();
                                }
                                if (pair.Key == "AnnotProperties")
                                {
                                    // Lowercased so that checks such as "presenter:true" below
                                    // match any casing in the file.
                                    values[6] = pair.Value.MetadataValue.ToString().ToLower();
                                }
                                if (pair.Key == "AnnotSignal")
                                {
                                    values[7] = pair.Value.MetadataValue.ToString();
                                }
                                if (pair.Key == "AnnotRoot")
                                {
                                    changeLight = pair.Value.MetadataValue.ToString();
                                }
                             // Indexed references such as "AnnotReference_2" go into
                             // annotReferences. If no plain AnnotReference was set, slot 5 takes
                             // the lowest-indexed one collected so far. A repeated index or a
                             // suffix that is not a number throws, and the exception is caught and
                             // logged.
                             if (pair.Key.Contains("AnnotReference_")){
                                try{
                                annotReferences.Add(int.Parse(pair.Key.Split('_')[1]), pair.Value.MetadataValue.ToString());
                                if(values[5]=="" || values[5] == null){
                                    values[5] = annotReferences.Values[0];
                                }
                                }
                                 catch (Exception e){
                                UnityEngine.Debug.LogError("Exception happened in RENDABEXNetworkLoadModel " + e.Message);
                                }
                             }
                        }

                        if (values[0] != null && values[1] != null)
                        {
                            // Without any reference the properties string stands in for it; with
                            // neither, the node is skipped.
                            if (values[5] == null)
                            {
                                if (values[6] == null)
                                {
                                    continue;
                                }
                                else{
                                values[5] = values[6];

                                }
                            }
                            if (values[2] == null)
                            {
                                values[2] = "";
                            }
                            // Missing source, update rate, properties and signal get the defaults
                            // "Server", "0", "" and "".
                            if (values[3] == null)
                            {
                                values[3] = "Server";
                            }
                            if (values[4] == null)
                            {
                                values[4] = "0";
                            }
                            if (values[6] == null)
                            {
                                values[6] = "";
                            }
                            if (values[7] == null)
                            {
                                values[7] = "";
                            }
                            if (changeLight == null)
                            {
                                changeLight = "ADD";
                            }
                            bool add = changeLight == "ADD" ? true : false;


                            string[] values_objects = new string[8];
                            values.CopyTo(values_objects, 0);
                            // Annotations whose properties contain "presenter:true" are also
                            // spawned through the sync manager with this object as parent.
                            if (values_objects[6].Contains("presenter:true")){
                                        RENDABEXAnnotationsSyncManager.instance.SpawnAnnotation(values_objects[0], this.gameObject);
                                    }
                            // With indexed references, all of them are passed in index order and
                            // then cleared, so they do not carry over to the next node.
                            if(annotReferences.Count == 0){
                            beldenia.XR_MediaAnnotations.Core.Annotator.AttachSingle(temp.gameObject, prefabSetSCO, values, null);
                            }
                            else{
                            beldenia.XR_MediaAnnotations.Core.Annotator.AttachSingle(temp.gameObject, prefabSetSCO, values, annotReferences.Values.ToArray());
                            annotReferences.Clear();
                            }
                        }
                    }
                }


                
            }
            // Opens one progress window for pending annotation media; the loadingWindow flag stops
            // later models from opening another.
            if (XR_AnnotationManager.instance.loadingMedia.Count > 0 && !XR_AnnotationManager.instance.loadingWindow){
                    RENDABEXProgressDialog.Instance.createNewAnnotationProgress(XR_AnnotationManager.instance.loadingMedia, "Annotation-Media");
                    XR_AnnotationManager.instance.loadingWindow = true;
                }
            
            loadedGameObject.AddComponent<ObjectMapping>().StartMapping(loadedGameObject, VPCAsset.Name);
            loadedGameObject.AddComponent<ReadMetaData>().GetObjectMetadata(loadedGameObject, VPCAsset.Name, false);
            string text = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/LOADED", "Model loaded") + ": " + VPCAsset.Name;
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(text, 3);
        }
        else
        {
            UnityEngine.Debug.LogError("Error at GameObjectLoadedCallback: loadedGameobject is null!");
            string text = LeanLocalization.GetTranslationText("FEEDBACK/EXCEPTION/FAILEDTOLOAD", "Failed to load") + ": " + VPCAsset.Name;
            RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(text, 5);
            showMessageDialog(text);
        }
        // Runs for both a loaded and a null model, freeing memory on iPhone after the load.
        if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
        
    }

    bool existsCallback(string pFile, int fileId)
    {
        return true;
    }

    /// <summary>
    /// Yields lines lazily and disposes the reader when enumeration ends or is abandoned, because
    /// of the using block.
    /// </summary>
    static IEnumerable<string> ReadLineFromFile(TextReader fileReader)
    {
        using (fileReader)
        {
            string line;
            while ((line = fileReader.ReadLine()) != null)
            {
                yield return line;
            }
        }
    }

    /// <summary>
    /// Shifts TriLib's progress by 0.05 to follow the download stage; exceptions from subscribers
    /// are swallowed so they cannot break the loader.
    /// </summary>
    void progressCallback(float progress)
    {
        try
        {
            if (onProgressForObject != null)
            {
                onProgressForObject.Invoke(progress + 0.05f);
            }

        }
        catch
        {

        }
    }

    void exceptionCallback(Exception e)
    {
        UnityEngine.Debug.LogError("Exception while loading:" + e.Message);
        if (onProgressForObjectDone != null)
        {
            onProgressForObjectDone();
        }
    }

    #endregion

    #region adjustModelGeneral
    /// <summary>
    /// Lifts the object so its lowest rendered point sits at the parent's origin height. E.g. a
    /// combined world-space bottom of -0.4 adds 0.4 to localPosition.y. With no renderers the
    /// bounds stay zero and nothing moves.
    /// </summary>
    public void adjustModelToFloor(GameObject gop)
    {
        Bounds combinedBounds = new Bounds();
        foreach (Renderer renderer in gop.GetComponentsInChildren<Renderer>())
        {
            // The first renderer starts the combined bounds, because encapsulating into an empty
            // Bounds would also include the world origin.
            if (combinedBounds.size == Vector3.zero)
            {
                combinedBounds = renderer.bounds;
            }
            else
            {
                combinedBounds.Encapsulate(renderer.bounds);
            }
        }

        Vector3 center = combinedBounds.center;
        Vector3 extents = combinedBounds.extents;

        Vector3 orginPoint = new Vector3(center.x - extents.x, center.y - extents.y, center.z - extents.z);
        gop.transform.localPosition += new Vector3(0, -orginPoint.y, 0);
    }

    /// <summary>
    /// Client only: moves the object up by 2 units and sends the updated position, rotation and
    /// scale inside the asset JSON to the server as a string message; the local Asset field is not
    /// changed.
    /// </summary>
    public void MoveObject()
    {
        if (isClient)
        {
            this.transform.position += new Vector3(0, 2, 0);
            Asset TempAsset = JsonConvert.DeserializeObject<Asset>(Asset);
            TempAsset.Position = ApiConverter.Vector3ToDefVector(this.transform.position);
            TempAsset.Rotation = ApiConverter.Vector3ToDefVector(this.transform.rotation.eulerAngles);
            TempAsset.Scale = ApiConverter.Vector3ToDefVector(this.transform.localScale);
            RENDABEXStringMessage msg = new RENDABEXStringMessage() { Message = TempAsset.ToJson() };
            NetworkClient.Send(msg);
        }
    }
    #endregion general

    #region SetShaders

    /// <summary>
    /// Picks a shader and blend mode for every material of every renderer below rootObject,
    /// starting from the material's imported "_Mode" value, and then applies the matching render
    /// settings through ChangeRenderMode.
    /// </summary>
    private void SetShader(GameObject rootObject)
    {
        foreach (Renderer ren in rootObject.GetComponentsInChildren<Renderer>())
        {
            foreach (Material material in ren.materials)
            {
                BlendMode blendMode = (BlendMode)material.GetFloat("_Mode");

                // Reads a number from the first "0." in the material name, e.g. "Glass 0.3 mat"
                // gives 0.3, alpha 0.7 and Transparent mode. Values below 0.1 leave the material
                // as it was.
                if (material.name.Contains("0."))
                {
                    var c = material.color;
                    string[] splitted = material.name.Remove(0, material.name.IndexOf("0.")).Split(' ');
                    float result;
                    if (float.TryParse(splitted[0], NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        if (result >= 0.1f)
                        {
                            c.a = 1 - result;
                            material.color = c;
                            blendMode = BlendMode.Transparent;
                        }
                    }
                }

                if (material.name.Contains("MA_Logo_Dorriria"))
                {
                    blendMode = BlendMode.Cutout;
                }


                material.shader = TwoSidedShader;
                // Untextured opaque and Fade materials keep the two-sided shader. Textured opaque,
                // cutout and transparent materials get DefaultShader, and textured transparent
                // ones are switched to Cutout.
                switch (blendMode)
                {
                    case BlendMode.Opaque:
                        if (material.mainTexture != null)
                        {
                            blendMode = BlendMode.Cutout;
                            material.shader = DefaultShader;
                        }
                        break;
                    case BlendMode.Cutout:
                        material.shader = DefaultShader;
                        break;
                    case BlendMode.Transparent:
                        if (material.mainTexture != null)
                        {
                            blendMode = BlendMode.Cutout;
                        }
                        material.shader = DefaultShader;
                        break;
                    default:
                        break;
                }
                ChangeRenderMode(material, blendMode);
            }
        }

    }

    /// <summary>
    /// Values 0 to 3 match the "_Mode" numbers read in SetShader and written in ChangeRenderMode.
    /// </summary>
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }

    /// <summary>
    /// Sets the blend factors, depth writing, keywords and render queue for the chosen mode; the
    /// queues 2000, 2450 and 3000 are Unity's Geometry, AlphaTest and Transparent queues.
    /// </summary>
    private void ChangeRenderMode(Material standardShaderMaterial, BlendMode blendMode)
    {
        switch (blendMode)
        {
            case BlendMode.Opaque:
                standardShaderMaterial.SetFloat("_Mode", 0.0f);
                standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                standardShaderMaterial.SetInt("_ZWrite", 1);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.SetOverrideTag("ForceNoShadowCasting", "false");
                standardShaderMaterial.SetFloat("_ignoreshadow", 0.0f);
                standardShaderMaterial.renderQueue = 2000;
                break;
            case BlendMode.Cutout:
                standardShaderMaterial.SetFloat("_Mode", 1.0f);
                standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                standardShaderMaterial.SetInt("_ZWrite", 1);
                standardShaderMaterial.SetFloat("_Cutoff", 0.5f);
                standardShaderMaterial.EnableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.SetOverrideTag("ForceNoShadowCasting", "true");
                standardShaderMaterial.SetFloat("_ignoreshadow", 1.0f);
                standardShaderMaterial.renderQueue = 2450;
                break;
            case BlendMode.Fade:
                standardShaderMaterial.SetFloat("_Mode", 2.0f);
                standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                standardShaderMaterial.SetInt("_ZWrite", 0);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.EnableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.SetFloat("_ignoreshadow", 1.0f);
                standardShaderMaterial.renderQueue = 3000;
                break;
            case BlendMode.Transparent:
                standardShaderMaterial.SetFloat("_Mode", 3.0f);
                standardShaderMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                standardShaderMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                standardShaderMaterial.SetInt("_ZWrite", 0);
                standardShaderMaterial.SetFloat("_Cutoff", 1.0f);
                standardShaderMaterial.DisableKeyword("_ALPHATEST_ON");
                standardShaderMaterial.DisableKeyword("_ALPHABLEND_ON");
                standardShaderMaterial.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                standardShaderMaterial.SetOverrideTag("ForceNoShadowCasting", "true");
                standardShaderMaterial.SetFloat("_ignoreshadow", 1.0f);
                standardShaderMaterial.renderQueue = 3000;
                break;
            default:

                break;
        }
    }

    #endregion SetShaders

    /// <summary>
    /// Disables every collider under any node whose lowercased name contains "door", e.g.
    /// "FrontDoor_L".
    /// </summary>
    void removeDoorCollieder(GameObject root)
    {
        Transform[] ABSets = root.GetComponentsInChildren<Transform>();
        foreach (Transform child in ABSets)
        {
            if (child.gameObject.name.ToLower().Contains("door"))
            {
                foreach (Collider col in child.gameObject.GetComponentsInChildren<Collider>())
                {
                    col.enabled = false;
                }
            }
        }
    }

    #region RENDABEXUpdateMarker

    /// <summary>
    /// Server handler: stores the marked object in the SyncVars so clients receive it, with
    /// hasBeenMarked true exactly when that object is non-null.
    /// </summary>
    private void onRENDABEXUpdateMarker(NetworkConnection conn, RENDABEXUpdateMarker message)
    {
        marketObject = message.markerObject;
        if (message.markerObject == null)
        {
            hasBeenMarked = false;
        }
        else
        {
            hasBeenMarked = true;
        }

        UnityEngine.Debug.Log("Update über markierte Objecte erhalten " + (message.markerObject != null ? message.markerObject.name : "null"));
    }

    /// <summary>
    /// Runs on the server when a client calls it, so the SyncVar change reaches every client.
    /// </summary>
    [Command]
    public void Cmd_UpdateHasBeenMarked(bool value)
    {
        hasBeenMarked = value;

    }

    [Command]
    public void Cmd_UpdateMarkedObject(GameObject game)
    {
        marketObject = game;

    }
    #endregion RENDABEXUpdateMarker

    #region UtilityFunctions
    private void Update()
    {
        // Only a y scale of exactly 0 triggers the reset, which sets all three axes to 1.
        if (gameObject.transform.localScale.y == 0)
        {
            gameObject.transform.localScale = Vector3.one;
        }
    }

    private void OnDestroy()
    {
        // Raises the done event first so a progress entry for a load still running is ended when
        // the object is destroyed.
        if (onProgressForObjectDone != null)
        {
            onProgressForObjectDone();
        }
        StopAllCoroutines();


        // Destroys materials without a main texture and all meshes below this object, then unloads
        // unused assets.
        foreach (Renderer r in gameObject.GetComponentsInChildren<Renderer>())
        {
            foreach (Material m in r.materials)
            {
                try
                {
                    if (m.mainTexture == null)
                    {
                        Destroy(m);
                    }

                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("Error at delete Material : " + e.Message);
                }
            }
        }

        foreach (MeshFilter m in gameObject.GetComponentsInChildren<MeshFilter>())
        {
            if (m.mesh != null)
            {
                Destroy(m.mesh);
            }
        }

        Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    /// <summary>
    /// Shows an error dialog on a temporary object that the cursor manager tracks; both dialog
    /// callbacks hide it, destroy it and restore UI raycasting.
    /// </summary>
    private void showMessageDialog(string Text)
    {

        GameObject DialogObject = new GameObject("DialogObject_LoadModels");

        RENDABEXSingleton<RENDABEXCursorManager>.Instance.ShowNewDialog(DialogObject);

        RENDABEXDialogManager.Instance.ShowOkDialog("ERROR", Text, "OK", () =>
        {
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.HideDialog(DialogObject);
            Destroy(DialogObject);
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.RaycastUI();
        }, () =>
        {
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.HideDialog(DialogObject);
            Destroy(DialogObject);
            RENDABEXSingleton<RENDABEXCursorManager>.Instance.RaycastUI();
        });
    }

    #endregion UtilityFunctions

    #region AnnotationObjs
    public void AddAnnotationObj(GameObject game)
    {
        annotationObjs.Add(game);
    }

    public void RemoveAllAnnotationObjs()
    {
        DestroyAnnoObjs();
    }

    /// <summary>
    /// Destroys all Objs in List
    /// </summary>
    /// <param name="sender">Sender if function is called by Client</param>
    public void DestroyAnnoObjs(NetworkConnectionToClient sender = null)
    {
        int limit = annotationObjs.Count;
        for (int i = 0; i < limit; i++)
        {
            NetworkServer.Destroy(annotationObjs[i]);
        }

        annotationObjs.Clear();
    }

    /// <summary>
    /// Linear search by exact object name over the registered annotation objects.
    /// </summary>
    public Boolean CheckAnnotationObjsFor(String name)
    {
        for (int i = 0; i < annotationObjs.Count; i++)
        {
            if (annotationObjs[i].name == name)
            {
                return true;
            }
        }
        return false;
    }
    #endregion

    #endregion Methods
}
