/*
 * Waits for the first release of the left or right mouse button. It then hides the PlayVideo
 * object, shows the raw image and starts the VideoPlayer found on this object or its children.
 */
using RENDABEX.i4MEETING.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class QuarerexVideoPlayer : MonoBehaviour
{
    [SerializeField]
    private RawImage rawImage;

    [SerializeField]
    private GameObject PlayVideo;

    bool isMousePressed = false;

    VideoPlayer videoPlayer;

    private void Start()
    {
        videoPlayer = gameObject.GetComponentInChildren<VideoPlayer>();
    }

    private void Update()
    {
        if (videoPlayer == null)
        {
            return;
        }

        // Set on the first click, so later clicks are ignored.
        if (isMousePressed)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            isMousePressed = true;
            PlayVideo.SetActive(false);
            rawImage.enabled = true;
            videoPlayer.Play();
        }

    }
}
