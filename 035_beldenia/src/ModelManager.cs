/*
 * Spawns, updates and removes networked model and asset-bundle objects on the server from JSON
 * descriptions of the service API's Asset and AssetBundle types. Each method finds existing
 * objects by tag, parses the JSON each one stores, and matches it to the incoming JSON by Id.
 * Matched models get their transform from the JSON's position, Euler rotation and scale. Unmatched
 * entries are instantiated from a prefab, spawned with NetworkServer.Spawn, given the JSON and
 * told to load it. AssetTransform uses the others, removing and re-adding a model when its
 * StgChecksum changes.
 */
using UnityEngine;
using Mirror;
using Newtonsoft.Json;

public class ModelManager : NetworkBehaviour
{
    [SerializeField]
    GameObject modalLoader;

    [SerializeField]
    GameObject PlayerNameManagerPrefab;

    [SerializeField]
    GameObject AssetBundleLoader;

    /// <summary>
    /// Spawns one instance of the name-manager prefab each time the server starts, with no owning
    /// connection.
    /// </summary>
    public override void OnStartServer()
    {
        base.OnStartServer();
        NetworkServer.Spawn(Instantiate(PlayerNameManagerPrefab), null);
    }

    /// <summary>
    /// Leaves only bundles with the incoming Id. Bundles with a different Id are destroyed, a
    /// bundle with the same Id is kept unchanged, and a new loader is spawned only when none
    /// matched. Example: with Ids 3 and 5 loaded, an incoming 5 destroys 3 and spawns nothing,
    /// while an incoming 7 destroys both and spawns a loader for 7. It does nothing off the server
    /// or without a loader prefab.
    /// </summary>
    public void AssetBundleAdd(string assetBundle)
    {
        if (isServer && AssetBundleLoader != null)
        {
            bool replace = false;

            // The parse comes first, so if JsonConvert throws, the exception reaches the caller
            // before anything is destroyed or spawned.
            VPC_Service_API.Model.AssetBundle assetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.AssetBundle>(assetBundle);

            GameObject[] models = GameObject.FindGameObjectsWithTag("RENDABEXAssetBundle");

            foreach (var model in models)
            {
                RENDABEXAssetBundleLoader rendabexAssetBundle = model.GetComponent<RENDABEXAssetBundleLoader>();
                if (rendabexAssetBundle != null)
                {
                    // Each loader's stored JSON is parsed again here only to compare Ids.
                    VPC_Service_API.Model.AssetBundle checkassetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.AssetBundle>(rendabexAssetBundle.AssetBundle);

                    if (assetkit.Id == checkassetkit.Id)
                    {
                        //replace the asset
                        replace = true;
                    }
                    else
                    {
                        NetworkServer.Destroy(model);
                        // Unused assets are unloaded after each destroyed bundle, not once at the
                        // end.
                        Resources.UnloadUnusedAssets();
                    }
                }
            }

            if (!replace)
            {

                var go = Instantiate(AssetBundleLoader);
                NetworkServer.Spawn(go, null);

                RENDABEXAssetBundleLoader bundleLoader = go.GetComponent<RENDABEXAssetBundleLoader>();

                if (bundleLoader != null)
                {
                    bundleLoader.NetworkAssetBundle = assetBundle;
                    // The loader is spawned first, then given the JSON in NetworkAssetBundle and
                    // through RpcLoadAsset.
                    bundleLoader.RpcLoadAsset(assetBundle);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every tagged object that has a bundle loader, then unloads unused assets once; it
    /// runs only on the server.
    /// </summary>
    public void RemoveAllAssetBundle()
    {
        if (isServer)
        {

            GameObject[] models = GameObject.FindGameObjectsWithTag("RENDABEXAssetBundle");

            foreach (var model in models)
            {
                RENDABEXAssetBundleLoader rendabexAsset = model.GetComponent<RENDABEXAssetBundleLoader>();
                if (rendabexAsset != null)
                {
                    NetworkServer.Destroy(model);
                }

            }

            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Updates every tagged model whose stored JSON has the same Id. It spawns a new one when none
    /// matched or when Force is true. On a match, position, rotation and scale are each set in
    /// their own try, so one bad field does not stop the others, and a null field leaves that part
    /// of the transform unchanged. The spawn path instead falls back to zero position, identity
    /// rotation and unit scale. It does nothing off the server or without a model prefab.
    /// </summary>
    public void AssetAdd(string asset, bool Force = false)
    {
        Debug.Log("in AssetAdd");
        if (isServer && modalLoader != null)
        {
            bool replace = false;

            VPC_Service_API.Model.Asset assetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.Asset>(asset);

            GameObject[] models = GameObject.FindGameObjectsWithTag("RENDABEXModel");

            foreach (var model in models)
            {
                RENDABEXNetworkLoadModel csgasset = model.GetComponent<RENDABEXNetworkLoadModel>();
                if (csgasset != null)
                {
                    VPC_Service_API.Model.Asset checkassetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.Asset>(csgasset.Asset);

                    if (assetkit.Id == checkassetkit.Id)
                    {
                        //replace the asset
                        replace = true;
                        // The stored JSON is replaced, so later Id lookups and transforms read
                        // this new description.
                        csgasset.NetworkAsset = asset;
                        csgasset.RpcUpdateAsset(asset);

                        try
                        {
                            if (assetkit.Position != null)
                            {
                                model.transform.position = ApiConverter.DefVecToVector3(assetkit.Position);
                            }
                        }
                        catch (System.Exception _e)
                        {
                            Debug.Log("Error at convert Asset Position from json: " + _e.Message);
                        }


                        try
                        {
                            if (assetkit.Rotation != null)
                            {
                                // Rotation is read as Euler angles in degrees; for example, (0,
                                // 90, 0) turns the model a quarter turn about Y.
                                model.transform.rotation = Quaternion.Euler(ApiConverter.DefVecToVector3(assetkit.Rotation));
                            }
                        }
                        catch (System.Exception _e)
                        {
                            Debug.Log("Error at convert Asset Rotation from json: " + _e.Message);
                        }

                        try
                        {
                            if (assetkit.Scale != null)
                            {
                                model.transform.localScale = ApiConverter.DefVecToVector3(assetkit.Scale);
                            }
                        }
                        catch (System.Exception _e)
                        {
                            Debug.Log("Error at convert Asset Scale from json: " + _e.Message);
                        }


                    }
                }

            }
            // The non-short-circuit | gives the same result as || here. With Force true, a new
            // model is spawned even though a match was just updated, and the reload in
            // AssetTransform depends on this.
            if (!replace | Force)
            {
                Vector3 spawnOffset = transform.position;
                Quaternion spawnRot = transform.rotation;
                // Instantiated at this manager's pose, which is then replaced by the JSON values
                // or the defaults below.
                var spawnModel = Instantiate(modalLoader, spawnOffset, spawnRot);

                NetworkServer.Spawn(spawnModel, null);
                RENDABEXNetworkLoadModel loder = spawnModel.GetComponent<RENDABEXNetworkLoadModel>();
                if (loder != null)
                {
                    // assign the models network asset
                    loder.NetworkAsset = asset;

                    try
                    {
                        // Each field is set or given its default even when another field threw, so
                        // a spawned model never keeps the manager's pose.
                        if (assetkit.Position != null)
                        {
                            spawnModel.transform.position = ApiConverter.DefVecToVector3(assetkit.Position);
                        }
                        else
                        {
                            spawnModel.transform.position = Vector3.zero;
                        }
                    }
                    catch (System.Exception _e)
                    {
                        Debug.Log("Error at convert Asset Position from json: " + _e.Message);
                        //use default
                        spawnModel.transform.position = Vector3.zero;
                    }


                    try
                    {
                        if (assetkit.Rotation != null)
                        {
                            spawnModel.transform.rotation = Quaternion.Euler(ApiConverter.DefVecToVector3(assetkit.Rotation));
                        }
                        else
                        {
                            spawnModel.transform.rotation = Quaternion.Euler(Vector3.zero);
                        }
                    }
                    catch (System.Exception _e)
                    {
                        Debug.Log("Error at convert Asset Rotation from json: " + _e.Message);
                        //use default
                        spawnModel.transform.rotation = Quaternion.Euler(Vector3.zero);
                    }

                    try
                    {
                        if (assetkit.Scale != null)
                        {
                            spawnModel.transform.localScale = ApiConverter.DefVecToVector3(assetkit.Scale);
                        }
                        else
                        {
                            spawnModel.transform.localScale = Vector3.one;
                        }
                    }
                    catch (System.Exception _e)
                    {
                        Debug.Log("Error at convert Asset Scale from json: " + _e.Message);
                        //use default
                        spawnModel.transform.localScale = Vector3.one;
                    }

                    // tell the clients to request the network asset 
                    loder.RpcLoadAsset(asset);
                }
            }
        }
    }

    /// <summary>
    /// Destroys the last tagged model whose stored JSON has the same Id, clearing its annotation
    /// objects first. It then unloads unused assets even when nothing matched. Unlike AssetAdd, it
    /// has no isServer check.
    /// </summary>
    public void AssetRemove(string asset)
    {

        VPC_Service_API.Model.Asset assetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.Asset>(asset);

        GameObject removemodel = null;

        GameObject[] models = GameObject.FindGameObjectsWithTag("RENDABEXModel");

        foreach (var model in models)
        {
            RENDABEXNetworkLoadModel _asset = model.GetComponent<RENDABEXNetworkLoadModel>();
            if (_asset != null)
            {
                VPC_Service_API.Model.Asset checkassetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.Asset>(_asset.Asset);

                if (assetkit.Id == checkassetkit.Id)
                {
                    // Later matches overwrite earlier ones, so with duplicate Ids only the last
                    // one found is removed.
                    removemodel = model;
                }
            }

        }

        if (removemodel != null)
        {

            // remove annotations from the model
            removemodel.GetComponent<RENDABEXNetworkLoadModel>().RemoveAllAnnotationObjs();

            NetworkServer.Destroy(removemodel);
        }

        // clean memory
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Applies the JSON's transform to models with a matching Id, or reloads a model whose
    /// StgChecksum differs from the one it stores.
    /// </summary>
    public void AssetTransform(string asset)
    {
        VPC_Service_API.Model.Asset assetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.Asset>(asset);

        GameObject[] models = GameObject.FindGameObjectsWithTag("RENDABEXModel");

        foreach (var model in models)
        {
            RENDABEXNetworkLoadModel _asset = model.GetComponent<RENDABEXNetworkLoadModel>();
            if (_asset != null)
            {
                VPC_Service_API.Model.Asset checkassetkit = JsonConvert.DeserializeObject<VPC_Service_API.Model.Asset>(_asset.Asset);

                if (assetkit.Id == checkassetkit.Id)
                {

                    // if StgCheckSum is different, remove the asset and reload
                    if(assetkit.StgChecksum != checkassetkit.StgChecksum)
                    {
                        // Removal goes by the model's own stored JSON. Force makes AssetAdd spawn
                        // a fresh model even if its search still finds a matching object. The
                        // return ends the loop, so later matches are not touched, and AssetAdd
                        // spawns nothing when not on the server.
                        AssetRemove(_asset.Asset);
                        AssetAdd(asset, true);
                        return;
                    }



                    // On this path the new JSON goes into NetworkAsset and the transform is set
                    // directly, with no RpcUpdateAsset call.
                    _asset.NetworkAsset = asset;

                    try
                    {
                        // As in AssetAdd's update branch, a null position, rotation or scale
                        // leaves that part unchanged, and a conversion failure is only logged.
                        if (assetkit.Position != null)
                        {
                            model.transform.position = ApiConverter.DefVecToVector3(assetkit.Position);
                        }
                    }
                    catch (System.Exception _e)
                    {
                        Debug.Log("Error at convert Asset Position from json: " + _e.Message);
                    }


                    try
                    {
                        if (assetkit.Rotation != null)
                        {
                            model.transform.rotation = Quaternion.Euler(ApiConverter.DefVecToVector3(assetkit.Rotation));
                        }
                    }
                    catch (System.Exception _e)
                    {
                        Debug.Log("Error at convert Asset Rotation from json: " + _e.Message);
                    }

                    try
                    {
                        if (assetkit.Scale != null)
                        {
                            model.transform.localScale = ApiConverter.DefVecToVector3(assetkit.Scale);
                        }
                    }
                    catch (System.Exception _e)
                    {
                        Debug.Log("Error at convert Asset Scale from json: " + _e.Message);
                    }


                }
            }


        }
        return;
    }
}
