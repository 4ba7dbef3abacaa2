/*
 * Handles meeting models and asset bundles on the server, driven by JSON strings that are parsed
 * into service API model objects. Each operation finds existing scene objects by tag, matches them
 * by asset or bundle ID and by meeting ID, compared case-insensitively, and then updates, destroys
 * or spawns networked instances from the prefab fields. AssetTransform builds on the other two:
 * when an asset's checksum has changed it removes the old instance and force-adds the new one.
 * Spawned objects get the uppercased meeting ID through NetworkTeam, so later lookups can filter
 * by meeting.
 */
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Utility;
using Mirror;
using Newtonsoft.Json;
using System;
using UnityEngine;
using VPC_Service_API.Model;
using Asset = VPC_Service_API.Model.Asset;

namespace RENDABEX.i4MEETING.Network.Manager {

    public class ModelManager : RENDABEXNetworkSingelton<ModelManager> {
        /// <summary>
        /// Prefab spawned for each model; while it is null AssetAdd returns without doing anything.
        /// </summary>
        [SerializeField] private GameObject modalLoader = null;
        [SerializeField] private GameObject PlayerNameManagerPrefab = null;
        /// <summary>
        /// Prefab spawned for an asset bundle; while it is null AssetBundleAdd does nothing.
        /// </summary>
        [SerializeField] private GameObject AssetBundleLoader = null;

        public override void OnStartServer() {
            base.OnStartServer();
        }

        /// <summary>
        /// Keeps at most one bundle loader per meeting. Loaders for this meeting that hold another
        /// bundle ID are destroyed, and one with the same ID counts as already loaded. For example,
        /// if meeting "M1" shows bundle 5 and bundle 7 is requested, the bundle 5 loader is
        /// destroyed and a new loader for bundle 7 is spawned.
        /// </summary>
        public void AssetBundleAdd(string assetBundle, string MeetingID) {
            if (AssetBundleLoader != null) {
                bool isAlreadLoaded = false;
                VPC_Service_API.Model.AssetBundle ab = null;
                // A parse exception is only logged; ab stays null and the null check below ends
                // the call.
                try {
                    ab = JsonConvert.DeserializeObject<VPC_Service_API.Model.AssetBundle>(assetBundle);
                }
                catch (Exception e) {
                    Debug.LogError("Error at convert json : " + e.Message);
                }
                if (ab == null) {
                    Debug.Log("Can not convert json : " + assetBundle);
                    return;
                }

                var abundles = GameObject.FindGameObjectsWithTag("RENDABEXAssetBundle");
                foreach (GameObject gameobject in abundles) {
                    // Objects without a NetworkTeam are not filtered out, so they are handled for
                    // every meeting ID.
                    if (gameobject.TryGetComponent(out NetworkTeam networkTeam)) {
                        if (networkTeam.teamId?.ToUpper() != MeetingID?.ToUpper()) {
                            continue;
                        }
                    }
                    // Tagged objects that lack the bundle interface are neither counted nor
                    // destroyed.
                    IAssetBundleToBaseType bundleBase = gameobject.GetComponent<IAssetBundleToBaseType>();
                    if (bundleBase != null) {
                        if (ab.Id == bundleBase.AssetBundleID) {
                            isAlreadLoaded = true;
                        }
                        else {
                            // The object is destroyed and unused assets are unloaded right after
                            // each destroy, inside the loop.
                            NetworkServer.Destroy(gameobject);
                            Resources.UnloadUnusedAssets();
                        }
                    }
                }

                if (!isAlreadLoaded) {
                    GameObject gameObject = Instantiate(AssetBundleLoader);
                    NetworkServer.Spawn(gameObject);
                    if (gameObject.TryGetComponent(out NetworkTeam networkTeam)) {
                        // The team ID is uppercased so that it matches the uppercased comparisons
                        // used when searching.
                        networkTeam.setTeamID = MeetingID?.ToUpper();
                    }

                    IAssetBundleToBaseType bundleBase = gameObject.GetComponent<IAssetBundleToBaseType>();
                    if (bundleBase != null) {
                        // The raw JSON is kept on the component before loading, so it can be read
                        // back later.
                        bundleBase.AssetBundleJsonString = assetBundle;
                        bundleBase.LoadAssetBundle(assetBundle);
                    }
                }
            }
        }

        [Server]
        public void RemoveAllAssetBundle(string MeetingID) {
            // The [Server] attribute is backed by this explicit check; when no server is active
            // the call only logs a warning and returns, as in the other server methods.
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.ModelManager::RemoveAllAssetBundle(System.String)' called when server was not active");
                return;
            }
            GameObject[] oldAssets = GameObject.FindGameObjectsWithTag("RENDABEXAssetBundle");
            // Destroys every bundle loader of the meeting, including tagged objects that have no
            // NetworkTeam. Unused assets are unloaded once, after the loop.
            foreach (GameObject gameobject in oldAssets) {
                if (gameobject.TryGetComponent(out NetworkTeam networkTeam)) {
                    if (networkTeam.teamId?.ToUpper() != MeetingID?.ToUpper()) {
                        continue;
                    }
                }
                if (gameobject.GetComponent<IAssetBundleToBaseType>() != null) {
                    NetworkServer.Destroy(gameobject);
                }
            }
            Resources.UnloadUnusedAssets();
        }

        [Server]
        public void AssetAdd(string asset, bool Force = false) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.ModelManager::AssetAdd(System.String,System.Boolean)' called when server was not active");
                return;
            }
            Debug.Log("start AssetAdd");

            if (modalLoader != null) {
                bool isAlreadLoaded = false;
                Asset assetobj = null;
                try {
                    assetobj = JsonConvert.DeserializeObject<Asset>(asset);
                }
                catch (Exception e) {
                    Debug.LogError("Error at convert json : " + e.Message);
                }
                if (assetobj == null) {
                    Debug.LogError("Cannot convert json : " + asset);
                    return;
                }
                Debug.Log($"{assetobj.MeetingId} ModelManager - Check if Asset {assetobj.Id} is already loaded");
                // Models are matched by the AssetMeetingID of their component, not by NetworkTeam.
                // The loop does not stop at the first hit, so every matching object is updated.
                var assets = GameObject.FindGameObjectsWithTag("RENDABEXModel");
                foreach (GameObject gameobject in assets) {
                    IAssetToBaseType assetBase = gameobject.GetComponent<IAssetToBaseType>();
                    if (assetBase != null) {
                        if (assetobj.Id == assetBase.AssetID) {
                            if (assetobj.MeetingId?.ToUpper() == assetBase.AssetMeetingID?.ToUpper()) {
                                isAlreadLoaded = true;
                                Debug.Log($"{assetobj.MeetingId} ModelManager - {assetobj.Id} is already loaded. update it now");

                                // The stored JSON is refreshed before UpdateAsset runs, so the
                                // component already holds the new data while it updates.
                                assetBase.AssetJsonString = asset;
                                assetBase.UpdateAsset(asset);

                                // Each transform part has its own try block, so a bad rotation
                                // does not stop the scale from being set. A part that is missing
                                // from the JSON leaves the current value unchanged.
                                try {
                                    if (assetobj.Position != null) {
                                        gameobject.transform.position = Convert.ApiConverter.DefVecToVector3(assetobj.Position);
                                    }
                                }
                                catch (Exception e) {
                                    Debug.LogError("Error at convert Asset Position from json: " + e.Message);
                                }

                                try {
                                    if (assetobj.Rotation != null) {
                                        gameobject.transform.rotation = Quaternion.Euler(Convert.ApiConverter.DefVecToVector3(assetobj.Rotation));
                                    }
                                }
                                catch (Exception e) {
                                    Debug.LogError("Error at convert Asset Rotation from json: " + e.Message);
                                }

                                try {
                                    if (assetobj.Scale != null) {
                                        gameobject.transform.localScale = Convert.ApiConverter.DefVecToVector3(assetobj.Scale);
                                    }
                                }
                                catch (Exception e) {
                                    Debug.LogError("Error at convert Asset Scale from json: " + e.Message);
                                }
                            }
                        }
                    }
                }

                if (!isAlreadLoaded || Force) {
                    // The instance is created at this manager's pose, but position, rotation and
                    // scale are all overwritten below.
                    var meetingpos = transform.position;
                    var meetingrot = transform.rotation;
                    GameObject gameObject = Instantiate(modalLoader, meetingpos, meetingrot);

                    // The meeting ID is assigned before NetworkServer.Spawn, unlike
                    // AssetBundleAdd, which assigns it after spawning.
                    if (gameObject.TryGetComponent(out NetworkTeam networkTeam)) {
                        networkTeam.setTeamID = assetobj.MeetingId?.ToUpper();
                    }
                    NetworkServer.Spawn(gameObject);
                    IAssetToBaseType assetBase = gameObject.GetComponent<IAssetToBaseType>();
                    if (assetBase != null) {
                        assetBase.AssetJsonString = asset;
                        try {
                            // On a new instance, a missing or unparsable part falls back to a
                            // default: position zero, rotation identity, scale one.
                            if (assetobj.Position != null) {
                                gameObject.transform.position = Convert.ApiConverter.DefVecToVector3(assetobj.Position);
                            } else {
                                gameObject.transform.position = Vector3.zero;
                            }}
                        catch (Exception e) {
                            Debug.LogError("Error at convert Asset Position from json: " + e.Message);
                            gameObject.transform.position = Vector3.zero;
                        }

                        try {
                            if (assetobj.Rotation != null) {
                                gameObject.transform.rotation = Quaternion.Euler(Convert.ApiConverter.DefVecToVector3(assetobj.Rotation));
                            } else {
                                gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
                            }}
                        catch (Exception e) {
                            Debug.LogError("Error at convert Asset Rotation from json: " + e.Message);
                            gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
                        }

                        try {
                            if (assetobj.Scale != null) {
                                gameObject.transform.localScale = Convert.ApiConverter.DefVecToVector3(assetobj.Scale);
                            } else {
                                gameObject.transform.localScale = Vector3.one;
                            }}
                        catch (Exception e) {
                            Debug.LogError("Error at convert Asset Scale from json: " + e.Message);
                            gameObject.transform.localScale = Vector3.one;
                        }

                        // LoadAsset runs last, after the transform has been set from the JSON.
                        assetBase.LoadAsset(asset);
                }
            }
        }
        }

        [Server]
        public void AssetRemove(string asset) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.ModelManager::AssetRemove(System.String)' called when server was not active");
                return;
            }
            Debug.Log("AssetRemove!");

            Asset assetobj = null;
            try {
                assetobj = JsonConvert.DeserializeObject<Asset>(asset);
            }
            catch (Exception e) {
                Debug.LogError("Error at convert json : " + e.Message);
            }
            if (assetobj == null) {
                Debug.LogError("Cannot convert json : " + asset);
                return;
            }
            Debug.Log($"{assetobj.MeetingId} ModelManager - Search Asset {assetobj.Id} to Delete");

            GameObject gobj = null;
            var assets = GameObject.FindGameObjectsWithTag("RENDABEXModel");
            // When several objects match, only the last one found is kept and destroyed.
            foreach (GameObject gameobject in assets) {
                IAssetToBaseType assetBase = gameobject.GetComponent<IAssetToBaseType>();
                if (assetBase != null) {
                    if (assetobj.Id == assetBase.AssetID) {
                        if (assetobj.MeetingId?.ToUpper() == assetBase.AssetMeetingID?.ToUpper()) {
                            gobj = gameobject;
                        }
                    }
                }
            }
            if (gobj != null) {
                // Child objects held by the model's object list are deleted before the model
                // itself is destroyed on the network.
                gobj.GetComponent<IObjectList>().DeleteAndRemoveAllObjects();
                NetworkServer.Destroy(gobj);
            } else {
                Debug.LogWarning("Nothing found to Destory!");
            }
            Resources.UnloadUnusedAssets();
        }

        [Server]
        public void AssetTransform(string asset) {
            if (!NetworkServer.active) {
                Debug.LogWarning("[Server] function 'System.Void RENDABEX.i4MEETING.Network.Manager.ModelManager::AssetTransform(System.String)' called when server was not active");
                return;
            }

            Asset assetobj = null;
            try {
                assetobj = JsonConvert.DeserializeObject<Asset>(asset);
            }
            catch (Exception e) {
                Debug.LogError("Error at convert json : " + e.Message);
            }
            if (assetobj == null) {
                Debug.LogError("Cannot convert json : " + asset);
                return;
            }
            Debug.Log($"{assetobj.MeetingId} ModelManager - Search Asset {assetobj.Id} to translate");

            var assets = GameObject.FindGameObjectsWithTag("RENDABEXModel");
            foreach (GameObject gameobject in assets) {
                IAssetToBaseType assetBase = gameobject.GetComponent<IAssetToBaseType>();
                if (assetBase != null) {
                    if (assetobj.Id == assetBase.AssetID) {
                        if (assetobj.MeetingId?.ToUpper() == assetBase.AssetMeetingID?.ToUpper()) {
                            if (assetobj.StgChecksum != assetBase.AssetCheckSum) {
                                // The old model is removed using its own stored JSON, and the new
                                // JSON is then added with Force. Returning here stops the loop
                                // from touching any other match.
                                AssetRemove(assetBase.AssetJsonString);
                                AssetAdd(asset, true);
                                return;
                            }
                            // With an unchanged checksum only the stored JSON and the transform
                            // change; UpdateAsset is not called on this path.
                            assetBase.AssetJsonString = asset;
                            try {
                                // Parts missing from the JSON keep their current values, and a
                                // conversion error only affects its own part.
                                if (assetobj.Position != null) {
                                    gameobject.transform.position = Convert.ApiConverter.DefVecToVector3(assetobj.Position);
                                }}
                            catch (Exception e) {
                                Debug.LogError("Error at convert Asset Position from json: " + e.Message);
                            }

                            try {
                                if (assetobj.Rotation != null) {
                                    gameobject.transform.rotation = Quaternion.Euler(Convert.ApiConverter.DefVecToVector3(assetobj.Rotation));
                                }}
                            catch (Exception e) {
                                Debug.LogError("Error at convert Asset Rotation from json: " + e.Message);
                            }

                            try {
                                if (assetobj.Scale != null) {
                                    gameobject.transform.localScale = Convert.ApiConverter.DefVecToVector3(assetobj.Scale);}
                            }
                            catch (Exception e) {
                                Debug.LogError("Error at convert Asset Scale from json: " + e.Message);
                            }
                        }
                    }
                }
            }
            return;
        }
    }
}
