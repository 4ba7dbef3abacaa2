/*
 * Downloads a platform-specific Unity AssetBundle on each client from a JSON description that
 * Mirror synchronises, then loads its content through RENDABEXResources. The server passes the
 * JSON to LoadAssetBundle, which sends it to clients by RPC. Clients also start loading in
 * OnStartClient when the synced AssetBundle string is already set on spawn.
 * LoadModelAssetBundleInternal parses the JSON, picks the URL for the running platform and starts
 * the downloadFile coroutine. That coroutine rewrites the URL by mode and platform, waits for the
 * progress dialog and fetches the bytes for OnDownloadDone, and progress is reported through the
 * two events.
 */
using System;
using System.Collections;
using RENDABEX.i4MEETING.Convert;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlatformHelper;
using RENDABEX.i4MEETING.PlayerEvents;
using Lean.Localization;
using Mirror;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using VPC_Service_API.Model;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.Network.WebError;

namespace RENDABEX.i4MEETING.Network.Loader
{
    public class RENDABEXAssetBundleLoader : NetworkBehaviour, IProgressLoad, IAssetBundleToBaseType
    {
        /// <summary>
        /// Holds the JSON description of the bundle; when Mirror applies a new value,
        /// AssetBundleStringChanged refreshes the cached ID and mode.
        /// </summary>
        [SyncVar(hook = nameof(AssetBundleStringChanged))] public string AssetBundle;
        private string m_AssetBundleID;
        private int m_AssetBundleMode;
        public event RENDABEXProgressForObject onProgressForObject;
        public event RENDABEXProgressForObjectDone onProgressForObjectDone;

        public string AssetBundleJsonString
        {
            get { return AssetBundle; }
            set { AssetBundle = value; }
        }

        public string AssetBundleID { get { return m_AssetBundleID; } }
        public int AssetBundleMode { get { return m_AssetBundleMode; } }

        /// <summary>
        /// Reads only Id and Mode from the JSON; an empty value is ignored, and a parse failure is
        /// logged and leaves the previous ID and mode unchanged.
        /// </summary>
        private void AssetBundleStringChanged(string oldValue, string newValue)
        {
            if(string.IsNullOrEmpty(newValue)) { return; }
            try
            {
                VPC_Service_API.Model.AssetBundle assetBundle = JsonConvert.DeserializeObject<VPC_Service_API.Model.AssetBundle>(newValue);
                m_AssetBundleID = assetBundle.Id;
                m_AssetBundleMode = assetBundle.Mode;
            }
            catch(Exception ex)
            {
                Debug.LogError("Error at Parse Asset : " + ex.Message);
            }
        }

        public override void OnStartClient()
        {
            base.OnStartClient();
            // Covers clients that join after the string was set, because they receive the value on
            // spawn rather than through RpcLoadAsset.
            if (!string.IsNullOrEmpty(AssetBundle))
            {
                LoadModelAssetBundleInternal(AssetBundle);
            }
        }

        [ClientRpc]
        public void RpcLoadAsset(string assetbundle)
        {
            // An empty argument falls back to the string already held, so the RPC can also trigger
            // a load of the current bundle.
            if (!string.IsNullOrEmpty(assetbundle))
            {
                AssetBundle = assetbundle;
            }

            if (!string.IsNullOrEmpty(AssetBundle))
            {
                LoadModelAssetBundleInternal(AssetBundle);
            }
        }

        private void LoadModelAssetBundleInternal(string assetbundle)
        {
            // Servers never download; on a host the client side is skipped too, because isServer
            // is true there.
            if (isServer) { return; }

            // The trailing question mark requires the token to be followed directly by a query
            // string, e.g. ".../model_win.asb?sig=..." matches on Windows. Unlisted platforms log
            // a warning and keep the Windows token.
            string currentPlatformFile = "win.asb?";
            switch(Application.platform)
            {
                case RuntimePlatform.Android: currentPlatformFile = "android.asb?"; break;
                case RuntimePlatform.WindowsEditor: currentPlatformFile = "win.asb?"; break;
                case RuntimePlatform.WindowsPlayer: currentPlatformFile = "win.asb?"; break;
                case RuntimePlatform.WebGLPlayer: currentPlatformFile = "web.asb?"; break;
                case RuntimePlatform.IPhonePlayer: currentPlatformFile = "ios.asb?"; break;
                default: Debug.LogWarning("Can not find AssetBundle for Platform : " + Application.platform.ToString()); break;
            }

            VPC_Service_API.Model.AssetBundle assetBundle = null;
            try
            {
                assetBundle = JsonConvert.DeserializeObject<VPC_Service_API.Model.AssetBundle>(assetbundle);
            }
            catch (Exception ex)
            {
                Debug.LogError("Error at convert json : " + ex.Message);
            }

            if (assetBundle == null)
            {
                Debug.LogError("Can not convert to json : " + assetbundle);
                return;
            }

            // Each matching URL starts its own download, so two matching entries load two bundles,
            // and modes other than 0, 1 and 2 download nothing. Mode 0 sets the SSL flag, which
            // only changes the WebGL host rewrite below.
            foreach (string fileUrl in assetBundle.StgPreSgnPath)
            {
                if (fileUrl.ToLower().Contains(currentPlatformFile))
                {
                    if (assetBundle.Mode == 0)
                    {
                        StartCoroutine(downloadFile(fileUrl, true, assetBundle.Mode));
                    }
                    else if (assetBundle.Mode == 1 || assetBundle.Mode == 2)
                    {
                        StartCoroutine(downloadFile(fileUrl, false, assetBundle.Mode));
                    }
                }
            }
        }

        private IEnumerator downloadFile(string url, bool SSL, int Mode)
        {
            // Waits one second first, then registers this loader with the progress dialog; if that
            // fails, the error is only logged and the download continues.
            yield return new WaitForSeconds(1);

            try
            {
                RENDABEXProgressDialog.Instance.createNewProgress(this, "AssetBundle");
            }
            catch(Exception ex)
            {
                Debug.LogError("Error at create ProgressBar: "  + ex.Message);
            }

            // Default host, replaced by the network manager's networkAddress whenever the manager
            // exists.
            string networkURL = "meeting-server.example";
            if(RENDABEXNetworkManager.RENDABEXSingelton != null)
            {
                networkURL = RENDABEXNetworkManager.RENDABEXSingelton.networkAddress;
            }

            // Applies only in a non-editor WebGL build: the SSL flag swaps the storage host for
            // the network host, and other modes upgrade http to https. Mode 1 gets that upgrade on
            // every platform just below.
            if(RENDABEXPlatformHelper.IsWebGL && RENDABEXPlatformHelper.IsEditor == false)
            {
                if(SSL)
                {
                    url = url.Replace("cloud-storage.example", networkURL);
                }
                else
                {
                    if(!url.Contains("https"))
                    {
                        url = url.Replace("http", "https");
                    }
                }

            }

            if (Mode == 1 && !url.Contains("https"))
            {
                url = url.Replace("http", "https");
            }

            // Polls once per frame until the dialog reports fewer than two progress entries, and
            // only then starts the request.
            while (RENDABEXProgressDialog.Instance.ProgressCount >= 2)
            {
                yield return null;
            }
            
            onProgressForObject?.Invoke(0.01f);
            UnityWebRequest www = UnityWebRequest.Get(url);

            var operation = www.SendWebRequest();
            while (!operation.isDone)
            {
                float progress = www.downloadProgress;
                yield return null;
            }

            if (www.result == UnityWebRequest.Result.ProtocolError || www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.DataProcessingError)
            {
                Debug.LogError(www.error);

                try
                {
                    string errorMessage = "";
                    if(www.result == UnityWebRequest.Result.ConnectionError)
                    {
                        errorMessage = string.Format(LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}", true), RENDABEXWebRequestErrorManager.GetErrorMessage(www.error));
                    }
                    else
                    {
                        errorMessage = string.Format(LeanLocalization.GetTranslationText("FEEDBACK/ERROR/CONNECTIONERROR", "Connection Error : {0}", true), RENDABEXWebRequestErrorManager.GetErrorMessage(www.responseCode));
                    }
                    RENDABEXFeedbackAreaSystemEvent.NetworkStatusChanged(errorMessage, 3);
                    onProgressForObjectDone?.Invoke();
                }
                catch(Exception ex)
                {
                    Debug.LogError("Error: " + ex.Message);
                }
                    

                yield break;
            }

            // Progress is reported as 0.01 when the request starts and 0.05 once the bytes arrive;
            // OnDownloadDone then raises the done event.
            onProgressForObject?.Invoke(0.05f);
            OnDownloadDone(www.downloadHandler.data);
            www.Dispose();
        }

        private void OnDownloadDone(byte[] Data)
        {
            try
            {
                // A failure while loading the bundle or attaching metadata is logged, and the done
                // event still fires afterwards.
                RENDABEXResources.LoadResources(UnityEngine.AssetBundle.LoadFromMemory(Data));

                // Every object in the scene tagged RENDABEXModel gets a new ReadMetaData
                // component, not only the objects from this bundle.
                GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("RENDABEXModel");

                if (gameObjects.Length > 0)
                {
                    for (int i = 0; i < gameObjects.Length; i++)
                    {
                        ReadMetaData readMetaData = gameObjects[i].AddComponent<ReadMetaData>();
                        readMetaData.GetObjectMetadata(gameObjects[i], "", false);
                    }
                }
            }
            catch(Exception ex)
            {
                Debug.LogError("Error at Load AssetBundle : " + ex.Message);
            }

            onProgressForObjectDone?.Invoke();
            Debug.Log("Download from AssetBundle done!");
        }

        void OnDestroy()
        {
        }

        /// <summary>
        /// On the server, the RPC carries the JSON to clients and the local call returns at once
        /// because isServer is true. The local call only loads where isServer is false.
        /// </summary>
        public void LoadAssetBundle(string assetBundleJsonString)
        {
            RpcLoadAsset(assetBundleJsonString);
            LoadModelAssetBundleInternal(assetBundleJsonString);
        }
    }

    [Serializable]
    public class ModelCachingJson
    {
        public string FBXFileName;
        public string Checksum;
        public string awsPath;
    }
}
