/*
 * Static hub of avatar, user-presence, zoom, camera and navigation events. Callers raise an event
 * through its plain-named method, and every subscribed handler runs synchronously before the call
 * returns. Apart from onVRCheckForObject, each member is declared with the event keyword, so
 * outside code can only add or remove handlers, and raising goes through the methods here. Each
 * event has a RemoveAllListeners method that removes handlers one by one from a snapshot of the
 * invocation list, which leaves the event null so later raises do nothing. The events are static,
 * so handlers stay attached until they are removed.
 */
using RENDABEX.i4MEETING.Network.Messages;
using System;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerEvents
{
    public static class RENDABEXCharacterEvents
    {
        public static event Action<int> OnChangeCharModel;
        /// <summary>
        /// The int is forwarded unchecked. This class applies no bounds, so any index validation is
        /// up to the handlers.
        /// </summary>
        public static void ChangeCharModel(int i) { OnChangeCharModel?.Invoke(i); }
        public static void ChangeCharModelRemoveAllListeners()
        {
            if (OnChangeCharModel != null)
            {
                // GetInvocationList returns a copy, so subtracting from the event inside the loop
                // does not disturb the iteration.
                foreach (Action<int> i in OnChangeCharModel.GetInvocationList())
                {
                    OnChangeCharModel -= i;
                }
            }
        }

        public static event Action<float, float, float> OnChangeCharColor;
        /// <summary>
        /// The three channels are passed as separate floats in r, g, b order with no clamping, so a
        /// handler sees exactly the caller's values.
        /// </summary>
        public static void ChangeCharColor(float r, float g, float b) { OnChangeCharColor?.Invoke(r, g, b); }
        public static void ChangeCharColorRemoveAllListeners()
        {
            if (OnChangeCharColor != null)
            {
                foreach (Action<float, float, float> i in OnChangeCharColor.GetInvocationList())
                {
                    OnChangeCharColor -= i;
                }
            }
        }

        public static event Action OnReloadModel;
        public static void ReloadModel() { OnReloadModel?.Invoke(); }
        public static void ReloadModelRemoveAllListeners()
        {
            if (OnReloadModel != null)
            {
                foreach (Action i in OnReloadModel.GetInvocationList())
                {
                    OnReloadModel -= i;
                }
            }
        }

        public static event Action<string> OnShowMyName;
        public static void ShowMyName(string name) { OnShowMyName?.Invoke(name); }
        public static void ShowMyNameRemoveAllListeners()
        {
            if (OnShowMyName != null)
            {
                foreach (Action<string> i in OnShowMyName.GetInvocationList())
                {
                    OnShowMyName -= i;
                }
            }
        }

        public static event Action OnCallAllPlayers;
        /// <summary>
        /// CallAllPlayers has no parameters. The id-carrying TriggerCallAllPlayer in
        /// RENDABEXRadialEvents is a separate event.
        /// </summary>
        public static void CallAllPlayers() { OnCallAllPlayers?.Invoke(); }
        public static void CallAllPlayersRemoveAllListeners()
        {
            if (OnCallAllPlayers != null)
            {
                foreach (Action i in OnCallAllPlayers.GetInvocationList())
                {
                    OnCallAllPlayers -= i;
                }
            }
        }

        public static event Action OnLoadModelsDone;
        /// <summary>
        /// Events keep no state. A subscriber that attaches after LoadModelsDone has been raised
        /// gets no replay of it.
        /// </summary>
        public static void LoadModelsDone() { OnLoadModelsDone?.Invoke(); }
        public static void LoadModelsDoneRemoveAllListeners()
        {
            if (OnLoadModelsDone != null)
            {
                foreach (Action i in OnLoadModelsDone.GetInvocationList())
                {
                    OnLoadModelsDone -= i;
                }
            }
        }

        public static event Action OnNewUserJoined;
        /// <summary>
        /// NewUserJoined, UserLeave, OtherUserChangedName and OtherUserChangedColor carry no data
        /// about which user was affected. Only NameChanged below passes a network id with the new
        /// name.
        /// </summary>
        public static void NewUserJoined() { OnNewUserJoined?.Invoke(); }
        public static void NewUserJoinedRemoveAllListeners()
        {
            if (OnNewUserJoined != null)
            {
                foreach (Action i in OnNewUserJoined.GetInvocationList())
                {
                    OnNewUserJoined -= i;
                }
            }
        }

        public static event Action OnUserLeave;
        public static void UserLeave() { OnUserLeave?.Invoke(); }
        public static void UserLeaveRemoveAllListeners()
        {
            if (OnUserLeave != null)
            {
                foreach (Action i in OnUserLeave.GetInvocationList())
                {
                    OnUserLeave -= i;
                }
            }
        }

        public static event Action OnOtherUserChangedName;
        public static void OtherUserChangedName() { OnOtherUserChangedName?.Invoke(); }
        public static void OtherUserChangedNameRemoveAllListeners()
        {
            if (OnOtherUserChangedName != null)
            {
                foreach (Action i in OnOtherUserChangedName.GetInvocationList())
                {
                    OnOtherUserChangedName -= i;
                }
            }
        }

        public static event Action<uint, string> OnNameChanged;
        /// <summary>
        /// Passes the net id and the new name together, in that order, so a handler can update one
        /// specific user.
        /// </summary>
        public static void NameChanged(uint netID, string name) { OnNameChanged?.Invoke(netID, name); }
        public static void NameChangedRemoveAllListeners()
        {
            if (OnNameChanged != null)
            {
                foreach (Action<uint, string> i in OnNameChanged.GetInvocationList())
                {
                    OnNameChanged -= i;
                }
            }
        }

        public static event Action OnOtherUserChangedColor;
        public static void OtherUserChangedColor() { OnOtherUserChangedColor?.Invoke(); }
        public static void OtherUserChangedColorRemoveAllListeners()
        {
            if (OnOtherUserChangedColor != null)
            {
                foreach (Action i in OnOtherUserChangedColor.GetInvocationList())
                {
                    OnOtherUserChangedColor -= i;
                }
            }
        }

        public static event Action<float> OnZoomLevelChanged;
        /// <summary>
        /// Carries a zoom value, while ZoomLevelUp and ZoomLevelDown below carry none and leave any
        /// step size to their handlers.
        /// </summary>
        public static void ZoomLevelChanged(float Value) { OnZoomLevelChanged?.Invoke(Value); }
        /// <summary>
        /// Clears OnZoomLevelChanged; it is the remover for that event in this class.
        /// </summary>
        public static void ZoomLevelChangedColorRemoveAllListeners()
        {
            if (OnZoomLevelChanged != null)
            {
                foreach (Action<float> i in OnZoomLevelChanged.GetInvocationList())
                {
                    OnZoomLevelChanged -= i;
                }
            }
        }

        public static event Action OnZoomLevelUp;
        public static void ZoomLevelUp() { OnZoomLevelUp?.Invoke(); }
        public static void ZoomLevelUpRemoveAllListeners()
        {
            if (OnZoomLevelUp != null)
            {
                foreach (Action i in OnZoomLevelUp.GetInvocationList())
                {
                    OnZoomLevelUp -= i;
                }
            }
        }

        public static event Action OnZoomLevelDown;
        public static void ZoomLevelDown() { OnZoomLevelDown?.Invoke(); }
        public static void ZoomLevelDownRemoveAllListeners()
        {
            if (OnZoomLevelDown != null)
            {
                foreach (Action i in OnZoomLevelDown.GetInvocationList())
                {
                    OnZoomLevelDown -= i;
                }
            }
        }

        public static event Action<Vector3, Quaternion> OnTeleportToPosition;
        /// <summary>
        /// Position and rotation travel in one call, so handlers can apply both at once. No check
        /// is made on either value.
        /// </summary>
        public static void TeleportToPosition(Vector3 Position, Quaternion Rotation) { OnTeleportToPosition?.Invoke(Position, Rotation); }
        public static void TeleportToPositionRemoveAllListeners()
        {
            if (OnTeleportToPosition != null)
            {
                foreach (Action<Vector3, Quaternion> i in OnTeleportToPosition.GetInvocationList())
                {
                    OnTeleportToPosition -= i;
                }
            }
        }

        public static event Action<GameObject> OnInfoToolHitGameObject;
        /// <summary>
        /// The GameObject reference is forwarded as received, so a null reference reaches handlers
        /// unchanged.
        /// </summary>
        public static void InfoToolHitGameObject(GameObject gobj) { OnInfoToolHitGameObject?.Invoke(gobj); }
        public static void InfoToolHitGameObjectRemoveAllListeners()
        {
            if (OnInfoToolHitGameObject != null)
            {
                foreach (Action<GameObject> i in OnInfoToolHitGameObject.GetInvocationList())
                {
                    OnInfoToolHitGameObject -= i;
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours, this is a plain public delegate field and not an event. Any code
        /// can invoke it directly or replace all handlers with a single assignment, and subscribers
        /// must use the lower-case name.
        /// </summary>
        public static Action<Vector3, Vector3, bool> onVRCheckForObject;
        /// <summary>
        /// Passes two vectors and a flag. The bool named startStop is relayed without
        /// interpretation.
        /// </summary>
        public static void VRCheckForObject(Vector3 ori, Vector3 posi, bool startStop) { onVRCheckForObject?.Invoke(ori, posi, startStop); }
        public static void VRCheckForObjectRemoveAllListeners()
        {
            if (onVRCheckForObject != null)
            {
                foreach (Action<Vector3, Vector3, bool> action in onVRCheckForObject.GetInvocationList())
                {
                    onVRCheckForObject -= action;
                }
            }
        }

        public static event Action<float> OnFadeOutCamera;
        /// <summary>
        /// The time value is handed to handlers as is. Its unit and the fade itself are up to the
        /// subscribers.
        /// </summary>
        public static void FadeOutCamera(float time) { OnFadeOutCamera?.Invoke(time); }
        public static void FadeOutCameraRemoveAllListeners()
        {
            if (OnFadeOutCamera != null)
            {
                foreach (Action<float> action in OnFadeOutCamera.GetInvocationList())
                {
                    OnFadeOutCamera -= action;
                }
            }
        }

        public static event Action OnFallingInfinite;
        /// <summary>
        /// No data is attached; whoever calls FallingInfinite decides when it fires.
        /// </summary>
        public static void FallingInfinite() { OnFallingInfinite?.Invoke(); }
        public static void FallingInfiniteRemoveAllListeners()
        {
            if (OnFallingInfinite != null)
            {
                foreach (Action action in OnFallingInfinite.GetInvocationList())
                {
                    OnFallingInfinite -= action;
                }
            }
        }

        public static event Action<RENDABEXChatMessage> OnQuarerexChatMessage;
        /// <summary>
        /// Relays a RENDABEXChatMessage to handlers. The event is named OnQuarerexChatMessage, so
        /// subscribers must use that name.
        /// </summary>
        public static void QuarerexChatMessage(RENDABEXChatMessage RENDABEXChatmessage) { OnQuarerexChatMessage?.Invoke(RENDABEXChatmessage); }
        public static void QuarerexChatMessageRemoveAllListeners()
        {
            if (OnQuarerexChatMessage != null)
            {
                foreach (Action<RENDABEXChatMessage> action in OnQuarerexChatMessage.GetInvocationList())
                {
                    OnQuarerexChatMessage -= action;
                }
            }
        }    
    }
}
