using beldenia.XR_MediaAnnotations.UI;
using Rewired;
using System;
using UnityEngine;
using UnityEngine.XR;

/// <summary>
/// Sends the root's DownloadFile through onCanvasUpdate when the local player presses INTERACT
/// inside the trigger.
/// </summary>
public class RENDABEXOpenDocument : MonoBehaviour
{
    public Action<Action> onCanvasUpdate;

    bool insideCollider;

    [SerializeField]
    private GameObject root;

    [SerializeField]
    private RENDABEXColliderTrigger colliderTrigger;

    Player player;

    #region BasicTrigger
    /// <summary>
    /// Throws a NullReferenceException if nothing has subscribed to onCanvasUpdate.
    /// </summary>
    public void CanvasUpdate(Action action)
        => onCanvasUpdate(action);

    private void Start()
    {
        //Collider Setup
        insideCollider = false;
        colliderTrigger.onRENDABEXTriggerEnter += OnRENDABEXTriggerEnter;
        colliderTrigger.onRENDABEXTriggerExit += OnRENDABEXTriggerExit;

        // Input is read only without XR; in XR player stays null and Update ignores input.
        if (XRSettings.enabled == false)
        {
            player = ReInput.players.GetPlayer(0);
        }
    }

    /// <summary>
    /// Collider Settings
    /// </summary>
    private void Update()
    {
        if (insideCollider == false)
        {
            return; //if not inside collider return;
        }

        if (player == null)
        {
            return; // if player not there return;
        }

        if (player.GetButtonDown("INTERACT"))
        {
            // root must carry a BaseComponent.
            CanvasUpdate(root.GetComponent<BaseComponent>().DownloadFile);
        }
    }

    /// <summary>
    /// Callback for checking if the user is colliding with the object
    /// </summary>
    /// <param name="other"></param>
    private void OnRENDABEXTriggerEnter(Collider other)
    {
        // Only the local player's controller counts, so remote players entering the trigger change
        // nothing.
        if (other.GetComponent<RENDABEXPlayerController>() && other.GetComponent<RENDABEXPlayerController>().isLocalPlayer == true)
        {
            insideCollider = true;
        }
    }


    /// <summary>
    /// Callback for checking if the user is colliding with the object
    /// </summary>
    /// <param name="other"></param>
    private void OnRENDABEXTriggerExit(Collider other)
    {
        if (other.GetComponent<RENDABEXPlayerController>() && other.GetComponent<RENDABEXPlayerController>().isLocalPlayer == true)
        {
            insideCollider = false;
        }
    }
    #endregion
}
