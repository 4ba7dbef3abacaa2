/*
 * Fades an AudioSource in or out over a given time, using coroutines on this component. Each
 * start, stop or pause request cancels any running fade before it begins a new one. The
 * isFadingOut flag lets a start request break into a fade-out: it stops the audio so that it fades
 * in again from silence.
 */
using System.Collections;
using UnityEngine;

public class RENDABEXAudioFader : MonoBehaviour
{
    private bool isFadingOut = false;

    internal void StartOrContinuePlayer(AudioSource audio, float FadeTimer = 2f, float targetVolume = 1f)
    {
        if (audio == null)
            return;
        if (audio.clip == null)
            return;
        if(audio.clip.loadState!=AudioDataLoadState.Loaded)
            return;

        if (isFadingOut)
            ResetPlayer(audio);

        // A clip that is already playing and is not fading out is left as it is, so repeated calls
        // do not restart it.
        if (audio.isPlaying)
            return;

        StopAllCoroutines();
        StartCoroutine(FadeIn(audio, FadeTimer, targetVolume));
    }
    /// <summary>
    /// Skips the clip, load-state and playing checks, so it always calls Play again and restarts
    /// the fade.
    /// </summary>
    internal void StartOrContinuePlayerVideo(AudioSource audio, float FadeTimer = 2f, float targetVolume = 1f)
    {
        if (audio == null)
            return;

        StopAllCoroutines();
        StartCoroutine(FadeIn(audio, FadeTimer, targetVolume));
    }
    internal void ResetPlayer(AudioSource audio)
    {
        audio.Stop();
        isFadingOut = false;
    }

    internal void StopPlayer(AudioSource audio, float FadeTimer = 2f)
    {
        if (audio == null)
            return;
        if (audio.clip == null)
            return;
        if (!audio.isPlaying)
            return;

        StopAllCoroutines();
        StartCoroutine(FadeOut(audio, FadeTimer, StopType.Stop));
    }

    internal void PausePlayer(AudioSource audio, float FadeTimer = 2f)
    {
        if (audio == null)
            return;
        if (audio.clip == null)
            return;
        if (!audio.isPlaying)
            return;

        StopAllCoroutines();
        StartCoroutine(FadeOut(audio, FadeTimer, StopType.Pause));
    }

    internal IEnumerator FadeIn(AudioSource audio, float FadeTimer, float targetVolume = 1f)
    {
        audio.Play();
        // The volume is set to zero after Play so that StartFade measures from silence.
        audio.volume = 0f;
        yield return StartCoroutine(StartFade(audio, FadeTimer, targetVolume));
    }

    internal IEnumerator FadeOut(AudioSource audio, float FadeTimer, StopType stopType)
    {
        isFadingOut = true;

        yield return StartCoroutine(StartFade(audio, FadeTimer, 0f));

        if (stopType == StopType.Stop)
            audio.Stop();
        else if (stopType == StopType.Pause)
            audio.Pause();

        isFadingOut = false;
    }

    internal IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume)
    {
        float currentTime = 0f;
        float start = audioSource.volume;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // With start 0, target 1 and duration 2, the volume is 0.25 after 0.5 s. Mathf.Lerp
            // clamps t at 1, so the last frame lands on the target even when currentTime
            // overshoots. A duration of zero or less skips the loop and leaves the volume
            // unchanged.
            audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
            yield return null;
        }
    }

    public enum StopType { Pause, Stop }
}
