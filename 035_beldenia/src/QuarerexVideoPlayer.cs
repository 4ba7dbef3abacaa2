/*
 * Starts video playback on the first left or right mouse-button release: it hides the play
 * overlay, shows the RawImage and plays the child VideoPlayer. isMousePressed latches after that,
 * so later clicks are ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class QuarerexVideoPlayer : MonoBehaviour
{
    [SerializeField]
    private RawImage rawImage = null;

    [SerializeField]
    private GameObject PlayVideo = null;

    private bool isMousePressed = false;

    private VideoPlayer videoPlayer;

    void Start()
    {
        videoPlayer = gameObject.GetComponentInChildren<VideoPlayer>();
    }

    void Update()
    {
        if (videoPlayer == null)
            return;

        if (isMousePressed)
            return;

        if (Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
        {
            isMousePressed = true;
            PlayVideo.SetActive(false);
            rawImage.enabled = true;
            videoPlayer.Play();
        }
    }
}
