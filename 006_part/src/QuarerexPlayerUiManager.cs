/*
 * Changes the in-game player UI for the Quarerex platform and removes itself on any other. It
 * hides listed objects, resizes MeetingIdGameObject to RectTransformWidth and makes it show
 * MeetingIdString.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using RENDABEX.i4MEETING.RadialMenu;

using RENDABEX.i4MEETING.Network.Messages;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.Network.Player;
using RENDABEX.i4MEETING.Network.Core;
using Mirror;
using RENDABEX.i4MEETING.PlatformHelper;
using System.Collections.Generic;

using RENDABEX.i4MEETING.Player.Manager;
using RENDABEX.i4MEETING.UI.Lobby;
using System;
using RENDABEX.i4MEETING.Utility;

public class QuarerexPlayerUiManager : MonoBehaviour
{
    [SerializeField]
    float RectTransformWidth = 200;
    [SerializeField]
    String MeetingIdString = "QUAREREX";

    [SerializeField]
    private System.Collections.Generic.List<GameObject> ObjectsToHide;

    [SerializeField]
    private GameObject MeetingIdGameObject;

    private void Awake()
    {
        if (!RENDABEXPlatformHelper.IsQuarerex)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (RENDABEXPlatformHelper.IsQuarerex)
        {
            foreach (GameObject ObjectToHide in ObjectsToHide)
            {
                ObjectToHide.SetActive(false);
            }

            RectTransform meetingIdRectTransform = MeetingIdGameObject.GetComponent<RectTransform>();
            // Each component is looked up and applied separately, so a missing RectTransform or
            // text component skips only its own step.
            if (meetingIdRectTransform)
            {
                // Makes the rect 200 units wide by default, adjusting its size for the current
                // anchors while leaving the anchors as they are.
                meetingIdRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, RectTransformWidth);
            }

            TextMeshProUGUI meeringIdText = MeetingIdGameObject.GetComponent<TextMeshProUGUI>();
            if (meeringIdText)
            {
                meeringIdText.text = MeetingIdString;
            }
        }
    }
}
