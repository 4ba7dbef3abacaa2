/*
 * Networked annotation object that uses Mirror. Any client can call an Update* command, which runs
 * on the server and sets the matching SyncVar. Mirror then sends the new value to clients, where
 * each hook either renames the object or passes the value on to its Action subscriber.
 */
using Mirror;
using UnityEngine;

public class RENDABEXAnnotationObj : NetworkBehaviour
{
    [SyncVar(hook = nameof(SetName))]
    public string parentName;


    [SyncVar(hook = nameof(SetTimeStamp))]
    public int timestamp;
    /// <summary>
    /// Subscribers get both the old and new timestamp, while the other two actions get only the new
    /// value.
    /// </summary>
    public System.Action<int, int> UpdatedTimeStamp;

    [SyncVar(hook = nameof(SetInformation))]
    public float information;
    public System.Action<float> UpdatedInformation;

    [SyncVar(hook = nameof(SetContentID))]
    public float contentID;
    public System.Action<float> UpdatedContentID;

    private void SetName(string oldParentName, string newParentName)
    {
        gameObject.name = "-" + newParentName;
    }

    private void SetTimeStamp(int oldTimeStamp, int newTimeStamp)
    {
        UpdatedTimeStamp?.Invoke(oldTimeStamp, newTimeStamp);
    }

    /// <summary>
    /// With requiresAuthority = false, a client without authority over this object can still send
    /// the command.
    /// </summary>
    [Command(requiresAuthority = false)]
    public void UpdateTimeStamp(int newTimeStamp)
    {
        timestamp = newTimeStamp;
    }

    private void SetInformation(float oldInformation, float newInformation)
    {
        UpdatedInformation?.Invoke(newInformation);
    }

    [Command(requiresAuthority = false)]
    public void UpdateInformation(float newInformation)
    {
        information = newInformation;
    }

    private void SetContentID(float oldContentID, float newContentID)
    {
        UpdatedContentID?.Invoke(newContentID);
    }

    [Command(requiresAuthority = false)]
    public void UpdateContentID(float newContentID)
    {
        contentID = newContentID;
    }

    /// <summary>
    /// Moves every copy of the annotation under the sync manager's transform.
    /// </summary>
    private void Start()
    {
        // RENDABEXAnnotationsSyncManager.instance must exist before this Start runs.
        this.transform.SetParent(RENDABEXAnnotationsSyncManager.instance.transform);
    }



}
