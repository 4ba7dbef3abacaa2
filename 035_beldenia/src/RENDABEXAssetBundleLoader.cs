/*
 * Downloads a platform-specific Unity asset bundle on network clients and loads its contents. The
 * server puts a JSON description into the synced AssetBundle string, and clients load it when they
 * start or when the server sends RpcLoadAsset. LoadModelAssetBundle picks matching URLs from that
 * description and starts one downloadFile coroutine for each match. Each coroutine waits its turn
 * in the progress dialog, fetches the bytes and hands them to OnDownloadDone. Listeners follow the
 * load through the IProgressLoad events.
 */
using Lean.Localization;
using Mirror;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using VPC_Service_API.Model;

/// <summary>
/// Receives a fraction of load progress; this loader only reports 0.01 when the request starts and
/// 0.05 after a successful download.
/// </summary>
public delegate void RENDABEXProgressForObject(float progress);
public delegate void RENDABEXProgressForObjectDone();
/// <summary>
/// Lets a progress display follow a load without knowing the loader type; the done event fires on
/// both success and failure.
/// </summary>
public interface IProgressLoad
{
    event RENDABEXProgressForObject onProgressForObject;
    event RENDABEXProgressForObjectDone onProgressForObjectDone;
}
public class RENDABEXAssetBundleLoader : NetworkBehaviour, IProgressLoad
{
    /// <summary>
    /// JSON of a VPC_Service_API AssetBundle, synced from server to clients so that clients joining
    /// later load it in OnStartClient.
    /// </summary>
    [SyncVar]
    public string AssetBundle;

    public event RENDABEXProgressForObject onProgressForObject;
    public event RENDABEXProgressForObjectDone onProgressForObjectDone;

    public override void OnStartClient()
    {
        base.OnStartClient();

        if (!string.IsNullOrEmpty(AssetBundle))
        {
            LoadModelAssetBundle(AssetBundle);
        }
    }

    [ClientRpc]
    public void RpcLoadAsset(string assetbundle)
    {
        // An empty argument keeps the current value; the load then reads the AssetBundle field,
        // not the argument.
        if(!string.IsNullOrEmpty(assetbundle))
        {
            NetworkAssetBundle = assetbundle;
        }

        if(!string.IsNullOrEmpty(AssetBundle))
        {
            LoadModelAssetBundle(AssetBundle);
        }
    }

    private void LoadModelAssetBundle(string assetbundle)
    {
        // Anything running as server, including a host, returns here, so only pure clients
        // download the bundle.
        if (isServer)
        {
            return;
        }

        // The trailing '?' makes the name match only where a query string follows it; unknown
        // platforms keep the Windows file name.
        string FileName = "win.asb?";
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                FileName = "android.asb?";
                break;
            case RuntimePlatform.WindowsPlayer:
                FileName = "win.asb?";
                break;
            case RuntimePlatform.WindowsEditor:
                FileName = "win.asb?";
                break;
            case RuntimePlatform.WebGLPlayer:
                FileName = "web.asb?";
                break;
            case RuntimePlatform.IPhonePlayer:
                FileName = "ios.asb?";
                break;
            default:
                Debug.LogWarning("Can not find AssetBundle for Platform : " + Application.platform.ToString());
                break;
        }
        VPC_Service_API.Model.AssetBundle asb = JsonConvert.DeserializeObject<VPC_Service_API.Model.AssetBundle>(assetbundle);
        // Every URL whose lower-cased text contains the file name starts its own download, so two
        // matches load twice; a Mode other than 0, 1 or 2 downloads nothing.
        foreach (string url in asb.StgPreSgnPath)
        {
            if (url.ToLower().Contains(FileName))
            {
                switch (asb.Mode)
                {
                    case 0:
                        StartCoroutine(downloadFile(url,true, asb.Mode));
                        break;
                    case 1:
                        StartCoroutine(downloadFile(url,false, asb.Mode));
                        break;
                    case 2:
                        StartCoroutine(downloadFile(url,false, asb.Mode));
                        break;
                }
            }
        }
    }

    private IEnumerator downloadFile(string url, bool SSL, int Mode)
    {
        new WaitForSeconds(1);

        try
        {
            RENDABEXProgressDialog.Instance.createNewProgress(this, "AssetBundle");
        }catch(System.Exception ex)
        {
            Debug.Log("Error at create ProgressBar: " + ex.Message);
        }

        if (RENDABEXNetworkManager.RENDABEXSingelton != null)
        {
            string AssetIP = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
        }

        if (Mode == 1 && !url.Contains("https"))
        {
            url = url.Replace("http", "https");
        }
        
        // Waits frame by frame while the dialog reports two or more progress entries, so this
        // download starts only once that count falls below 2.
        while(RENDABEXProgressDialog.Instance.ProgressCount >= 2)
        {
            yield return null;
        }

        onProgressForObject?.Invoke(0.01f);
        UnityWebRequest www = UnityWebRequest.Get(url);
        var operation = www.SendWebRequest();
        while (!operation.isDone)
        {
            var progress = www.downloadProgress;

            yield return null;
        }

        // On failure, the {0} in the localized template is filled from the error manager, by error
        // text for connection errors and by HTTP response code otherwise; severity 3 goes to
        // network events and the done event still fires.
        if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.LogError(www.error);
            try
            {
                string FEEDBACK_CONNECTIONERROR = LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}");
                if (www.result == UnityWebRequest.Result.ConnectionError)
                {
                    FEEDBACK_CONNECTIONERROR = string.Format(FEEDBACK_CONNECTIONERROR, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(www.error));
                    
                }
                else
                {
                    FEEDBACK_CONNECTIONERROR = string.Format(FEEDBACK_CONNECTIONERROR, RENDABEXWebRequestErrorManager.Instance.GetErrorMessage(www.responseCode));
                }
                RENDABEXSingleton<RENDABEXNetworkEvents>.Instance.NetworkStatusChanged(FEEDBACK_CONNECTIONERROR, 3); //Notify Media Interface Client
                onProgressForObjectDone?.Invoke();
            }
            catch (System.Exception ex)
            {
                Debug.Log("Error: " + ex.Message);
            }
            
            yield break;
        }

        onProgressForObject?.Invoke(0.05f);
        OnDownloadDone(www.downloadHandler.data);
        www.Dispose();
    }

    void OnDownloadDone(byte[] Data)
    {
        try
        {
            RENDABEXResources.LoadResources(UnityEngine.AssetBundle.LoadFromMemory(Data));

            // Tagged objects are searched across the whole scene, so each load adds another
            // ReadMetaData to every tagged object, including objects from earlier loads.
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("RENDABEXModel");
            if (gameObjects.Length > 0)
            {
                foreach (GameObject go in gameObjects)
                {
                    ReadMetaData readMetaData = go.AddComponent<ReadMetaData>();
                    readMetaData.GetObjectMetadata(go);
                }
            }
        }catch(System.Exception ex)
        {
            Debug.LogError("Error at Load AssetBundle : " + ex.Message);
        }
        // Runs after the catch, so listeners are released even when loading the bundle throws.
        onProgressForObjectDone?.Invoke();
        Debug.Log("Download from AssetBundle done!");
    }

    void OnDestroy()
    {

    }
}
