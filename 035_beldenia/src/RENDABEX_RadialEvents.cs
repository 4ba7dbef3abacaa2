/*
 * A singleton event hub: each public method raises its matching C# event with the arguments passed
 * in, so senders and listeners share only Instance and never reference each other. Raising an
 * event with no subscribers does nothing because of the null-conditional invoke.
 */
using Mirror;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;

/// <summary>
/// Ermöglicht es, auf Radial Events zu reagieren
/// </summary>
public class RENDABEX_RadialEvents : RENDABEXSingleton<RENDABEX_RadialEvents>
{
    public event System.Action onRadialManueEnter;

    public void RadialManueEnter()
    {
        // Handlers run synchronously in subscription order before this returns; an exception in
        // one handler stops the rest and reaches the caller.
        onRadialManueEnter?.Invoke();
    }

    public event System.Action onRadialManueClose;

    public void radialManueClose()
    {
        onRadialManueClose?.Invoke();
    }

    public event System.Action onTriggerMarker;

    public void TriggerMarker()
    {
        onTriggerMarker?.Invoke();
    }

    public event System.Action<NetworkIdentity> onTriggerCallAllPlayer;

    public void TriggerCallAllPlayer(NetworkIdentity id)
    {
        // Only the identity is passed on; subscribers decide which player it refers to and what to
        // do.
        onTriggerCallAllPlayer?.Invoke(id);
    }

    public event System.Action<bool> onTriggerGroundEvent;

    public void TriggerGroundEvent(bool state)
    {
        onTriggerGroundEvent?.Invoke(state);
    }

    public event System.Action<bool> onTriggerPfeilMarker;

    public void TriggerPfeilMarker(bool setDelete)
    {
        // The bool is forwarded unchanged; what true means is decided by each subscriber.
        onTriggerPfeilMarker?.Invoke(setDelete);
    }

    public event System.Action<Transform, Vector3> onVRMarkerTriggerEnter;

    public void VRMarkerTriggerEnter(Transform firstTransform,Vector3 rotation)
    {
        // The second argument is a Vector3 named rotation and is passed through as given, with no
        // conversion.
        onVRMarkerTriggerEnter?.Invoke(firstTransform, rotation);
    }

    public event System.Action<int> onMarkerMarkParentEnter;

    public void MarkerMarkParentEnter(int direction)
    {
        onMarkerMarkParentEnter?.Invoke(direction);
    }
    public event System.Action<Vector3, Vector3> onShootForInformation;

    public void ShootForInformation(Vector3 origin, Vector3 direction)
    {
        onShootForInformation?.Invoke(origin, direction);
    }

    public event System.Action<bool> onGetAskedForPort;

    public void GetAskedForPort(bool answer)
    {
        onGetAskedForPort?.Invoke(answer);
    }

    public event System.Action<int> onPortToVisitpoint;

    public void PortToVisitpoint(int number)
    {
        onPortToVisitpoint?.Invoke(number);
    }

    public event System.Action<string,string> onMessageReceive;
    public void MessageReceive(string fensterTyp, string bodyText)
    {
        // Both strings are forwarded unchanged and in the same order as received.
        onMessageReceive?.Invoke(fensterTyp, bodyText);
    }
}
