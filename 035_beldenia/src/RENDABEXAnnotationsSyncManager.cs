/*
 * Spawns networked annotation objects on the server. Any client calls SpawnAnnotation, which sends
 * a command. The server then creates one prefab copy per annotation name and target model,
 * registers it with that model, spawns it for all clients and sets its starting networked fields.
 */
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class RENDABEXAnnotationsSyncManager : NetworkBehaviour
{
    [SerializeField]
    private GameObject annotationDummie;

    public static RENDABEXAnnotationsSyncManager instance;

    public SyncList<string> syncAnnotation = new SyncList<string>();    
    public Action<string> OnSyncAnnotationUpdate;
    // Start is called before the first frame update
    void Start()
    {
        // The static handle is set in Start, so it stays null until this object has started.
        instance = this;
        
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
    }

    public void SpawnAnnotation(string name, GameObject game)
    {
        Cmd_SpawnAnnotation(name, game);
    }

    IEnumerator WaitForSyncVarToLoad(string name, GameObject game)
    {
       
        while (!NetworkClient.isConnected)
        {
            yield return null;
        }

        Cmd_SpawnAnnotation(name, game);       
        
    }


    /// <summary>
    /// With requiresAuthority false, any client can send this command, and the body runs on the
    /// server.
    /// </summary>
    [Command(requiresAuthority =false)]
    public void Cmd_SpawnAnnotation(string name, GameObject gameobj, NetworkConnectionToClient sender = null)
    {
        // gameobj must carry a RENDABEXNetworkLoadModel, because this lookup sits outside the try
        // block.
        RENDABEXNetworkLoadModel AnnotationParent = gameobj.GetComponent<RENDABEXNetworkLoadModel>();


        // Names already recorded on the model are skipped, so repeated requests spawn no
        // duplicates.
        if (AnnotationParent.CheckAnnotationObjsFor(name) == false)
        {
            try
            {
                GameObject annotationObj = Instantiate(annotationDummie, Vector3.zero, Quaternion.identity, this.transform);
                // The object is registered with the model before spawning, so a later request with
                // the same name is rejected.
                AnnotationParent.AddAnnotationObj(annotationObj);
                annotationObj.name = name;

                NetworkServer.Spawn(annotationObj);

                //Setup dummie Object
                RENDABEXAnnotationObj annotationObjScript = annotationObj.GetComponent<RENDABEXAnnotationObj>();
                // Starting values are set after Spawn, with timestamp, information and content ID
                // at zero.
                annotationObjScript.NetworkparentName = name;
                annotationObjScript.Networktimestamp = 0;
                annotationObjScript.Networkinformation = 0f;
                annotationObjScript.NetworkcontentID = 0;

            }
            catch (Exception ex)
            {
                Debug.LogError($"Error in {nameof(RENDABEXAnnotationsSyncManager)}: {ex.Message}");
            }
        }     
        
    }
}
