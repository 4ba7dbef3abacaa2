/*
 * Keeps a parent name, a timestamp, an information value and a content ID in sync over a Mirror
 * session. Any client may call the Update commands, which set the field on the server. Mirror then
 * replicates the value and runs its hook, which renames the object or raises the matching Updated
 * action. On start the object moves under the annotation sync manager of the current meeting, if
 * one is registered.
 */
using Mirror;
using System;
using UnityEngine;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Network.Core;

public class RENDABEXAnnotationObj : NetworkBehaviour
{
    [SyncVar(hook = nameof(SetName))]
    public string parentName;
    public string NetworkparentName { get => parentName; set => parentName = value; }

    [SyncVar(hook = nameof(SetTimeStamp))]
    public int timestamp;
    public int Networktimestamp { get => timestamp; set => timestamp = value; }
    public Action<int, int> UpdatedTimeStamp;

    [SyncVar(hook = nameof(SetInformation))]
    public float information = 0;
    public float Networkinformation { get => information; set => information = value; }

    public Action<float> UpdatedInformation;

    [SyncVar(hook = nameof(SetContentID))]
    public float contentID;
    public float NetworkcontentID { get => contentID; set => contentID = value; }

    public Action<float> UpdatedContentID;

    void SetName(string oldParentName, string newParentName)
    {
        // For a parent name "Table", the object becomes "-Table".
        gameObject.name = "-" + newParentName;
    }

    void SetTimeStamp(int oldTimeStamp, int newTimeStamp)
    {
        // Only the timestamp callback receives both the old and the new value; the information and
        // content ID callbacks get only the new one.
        UpdatedTimeStamp?.Invoke(oldTimeStamp, newTimeStamp);
    }

    [Command(requiresAuthority = false)]
    public void UpdateTimeStamp(int newTimeStamp)
    {
        timestamp = newTimeStamp;
    }

    void SetInformation(float oldInformation, float newInformation)
    {
        UpdatedInformation?.Invoke(newInformation);
    }

    [Command(requiresAuthority = false)]
    public void UpdateInformation(float newInformation)
    {
        information = newInformation;
    }

    void SetContentID(float oldContentID, float newContentID)
    {
        UpdatedContentID?.Invoke(newContentID);
    }

    [Command(requiresAuthority = false)]
    public void UpdateContentID(float newContentID)
    {
        contentID = newContentID;
    }

    private void Start()
    {
        if (ManagerService<RENDABEXAnnotationsSyncManager>.TryGetManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, out RENDABEXAnnotationsSyncManager csgservice))
        {
            transform.SetParent(csgservice.transform);
        }
    }
}
