/*
 * Fades an AudioSource in and out using coroutines on this component. The start methods play from
 * zero volume and ramp up to a target, and StopPlayer ramps down to zero and then stops. Each call
 * first cancels any running fade with StopAllCoroutines, so the latest request wins. isFadingOut
 * lets a start request cut an ongoing fade-out short.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// This script make the MP3 Audio Player faded    
/// </summary>

public class RENDABEXAudioFader : MonoBehaviour
{
    /// <summary>
    /// True only while FadeOut runs; cleared when it ends or by ResetPlayer.
    /// </summary>
    bool isFadingOut; //state

    internal void StartOrContinuePlayer(AudioSource audio, float FadeTimer = 2f, float targetVolume = 1.0f)
    {
        if (audio == null)
        {
            return;
        }

        if (audio.clip == null)
        {
            return;
        }

        // A clip that is not fully loaded is ignored, so no fade starts.
        if (audio.clip.loadState != AudioDataLoadState.Loaded)
        {
            return;
        }
            
        if (isFadingOut)
        {
            // Stops the source at once, so the isPlaying check below passes and a fresh fade-in
            // begins.
            ResetPlayer(audio);
        }

        // A source that is already playing without a fade-out is left untouched.
        if (audio.isPlaying)
        {
            return;
        }

        StopAllCoroutines();
        StartCoroutine(FadeIn(audio, FadeTimer, targetVolume));
        

    }

    /// <summary>
    /// Unlike StartOrContinuePlayer, this skips the clip checks and restarts from silence even when
    /// the source is already playing.
    /// </summary>
    internal void StartOrContinuePlayerVideo(AudioSource audio, float FadeTimer = 2f, float targetVolume = 1.0f)
    {
        if (audio == null)
        {
            return;
        }
               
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
        {
            return;
        }

        if (audio.clip == null)
        {
            return;
        }

        if (!audio.isPlaying)
        {
            return;
        }
            

        StopAllCoroutines();
        StartCoroutine(FadeOut(audio, FadeTimer));
    }

    internal IEnumerator FadeIn(AudioSource audio, float FadeTimer,float targetVolume = 1.0f)
    {
        audio.Play();
        audio.volume = 0f;       

        yield return StartCoroutine(StartFade(audio, FadeTimer, targetVolume));
    }

    internal IEnumerator FadeOut(AudioSource audio, float FadeTimer)
    {
        isFadingOut = true;

        yield return StartCoroutine(StartFade(audio, FadeTimer, 0f));

        audio.Stop();
        isFadingOut = false;
    }

    internal IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume)
    {
        float currentTime = 0;
        float start = audioSource.volume;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // Example: start 0, target 1, duration 2 s gives a volume of 0.25 after 0.5 s. Lerp
            // clamps t at 1, so an overshoot on the last frame still ends at the target. With a
            // duration of 0 or less, the loop never runs and the volume keeps its start value.
            audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
            yield return null;
        }
      
    }


}
