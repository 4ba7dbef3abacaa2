/*
 * Ties an AudioSource to play/pause icons and to volume and time sliders. When updateSlider is on,
 * the time slider follows playback each frame unless the user is dragging it. The volume slider
 * drives the volume only while it is being dragged. Releasing the time slider seeks the audio to
 * the chosen position.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXAudioControlls : MonoBehaviour
{
    [SerializeField] GameObject playIcon;
    [SerializeField] GameObject pauseIcon;

    [SerializeField] AudioSource audioSource;

    [SerializeField] bool updateSlider;

    [SerializeField] Slider volumeSlider;
    [SerializeField] Slider timeSlider;

    //Informations
    bool wasPlaying = false;

    bool volumeSliderMoving = false;
    bool timeSliderMoving = false;
    bool audioStillLoading = false;

    float audioLength = 0;
    float audioFullLength = 0;

    void Update()
    {
        if (!updateSlider)
            return;

        if (!audioStillLoading && audioSource.isPlaying && !timeSliderMoving && timeSlider != null)
        {
            UpdateTimeSlider(audioSource.time);
            // With looping on, once the tracked position reaches the length given to
            // SetFullLength, the slider snaps back to 0 for the next pass.
            if (audioLength >= audioFullLength && audioSource.loop)
            {
                audioLength = 0;
                UpdateTimeSlider(0);
            }
        }
        if (volumeSliderMoving)
            audioSource.volume = volumeSlider.value;
    }

    #region Time

    public void SetFullLength(float value)
    {
        audioFullLength = value;
        // Call this before playback is tracked, since the slider clamps its value to this maximum.
        timeSlider.maxValue = audioFullLength;
    }

    public void UpdateTimeSlider(float value)
    {
        audioLength = value;
        timeSlider.value = value;
    }

    #endregion Time

    #region Icons
    public void SwapPlayPauseButton()
    {
        playIcon.SetActive(!playIcon.activeSelf);
        pauseIcon.SetActive(!pauseIcon.activeSelf);
    }

    public void ShowPlayButton()
    {
        playIcon.SetActive(true);
        pauseIcon.SetActive(false);
    }

    public void ShowPauseButton()
    {
        playIcon.SetActive(false);
        pauseIcon.SetActive(true);
    }
    #endregion Icons

    #region InteractionSlider

    public void UpdateAudioVolumeSliderInteraction(bool value)
    {
        volumeSliderMoving = value;
    }

    public void UpdateAudioTimeSliderInteraction(bool value)
    {
        // Seeks only when a drag ends, that is when the flag goes from true to false; releasing at
        // 42 sets the audio time to 42 seconds.
        if (!value && timeSliderMoving)
            audioSource.time = timeSlider.value;

        timeSliderMoving = value;
    }

    #endregion InteractionSlider
}
