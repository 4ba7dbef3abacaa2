/*
 * Singleton event hub for world toggles: each public method raises its Action<bool> event with the
 * given state for the ground, the ground object and the minimap.
 */
using System;
using UnityEngine;

public class RENDABEXWorldEvents : RENDABEXSingleton<RENDABEXWorldEvents>
{
    public event Action<bool> onSetGroundState;
    public void SetGroundState(bool state)
    {
        // With no subscriber the call does nothing instead of throwing.
        if (onSetGroundState != null)
            onSetGroundState(state);
    }

    public event Action<bool> onUpdateGroundObject;
    public void UpdateGroundObject(bool state)
    {
        if (onUpdateGroundObject != null)
            onUpdateGroundObject(state);
    }

    public event Action<bool> onSetMiniMapState;
    public void SetMiniMapState(bool state)
    {
        if (onSetMiniMapState != null)
            onSetMiniMapState(state);
    }


}
