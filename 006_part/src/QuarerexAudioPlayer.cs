using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Loops a clip named after this GameObject inside an invisible trigger volume, fading it in while
/// the local player is inside and out on leaving.
/// </summary>
public class QuarerexAudioPlayer : MonoBehaviour
{
    // Setting BaseURL via Editor
    [SerializeField]
    private string BaseURL = "https://openworld.example:5443/audio/";

    // Setting FadeTimer via Editor
    [SerializeField]
    private float FadeTimer = 2;

    private string FileName;
    private AudioSource AudioSourceComponent;
    private bool isFadingOut;
    private bool isLocalPlayerInside;

    void Start()
    {
        // Use gamobject.name as filename and add audiosource
        FileName = gameObject.name;
        AudioSourceComponent = gameObject.AddComponent<AudioSource>();

        // Set 3D Settings
        AudioSourceComponent.spatialBlend = 0;
        AudioSourceComponent.loop = true;
        // The earlier spatialBlend of 0 is overwritten here, so the source is fully 3D.
        AudioSourceComponent.spatialBlend = 1;
        AudioSourceComponent.dopplerLevel = 0;
        // Starts silent so the first fade in ramps from zero instead of jumping to full volume.
        AudioSourceComponent.volume = 0f;

        // Config Rolloff-Mode - dr does only work linear
        AudioSourceComponent.rolloffMode = AudioRolloffMode.Linear;
        Vector3 scale = gameObject.transform.localScale;
        // Audible range follows the largest scale axis, e.g. a scale of (10, 4, 20) gives a max
        // distance of 30.
        AudioSourceComponent.maxDistance = Mathf.Max(Mathf.Max(scale.x, scale.y), scale.z) * 1.5f;


        // Check for existing mesh renderer. hide it!
        MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
        if (mr)
        {
            mr.enabled = false;
        }

        // Check for collider - keep mesh collider and remove others - add mesh collider if none exists
        MeshCollider mc = null;
        foreach (Collider objColider in gameObject.GetComponents(typeof(Collider)))
        {
            // Every collider type other than MeshCollider is destroyed, so the trigger shape
            // always comes from the mesh.
            if (objColider.GetType() != typeof(MeshCollider)) Destroy(objColider);
            else mc = (MeshCollider)(objColider);
        }

        if (!mc) { mc = gameObject.AddComponent<MeshCollider>(); }
        // Unity only delivers trigger events for a convex MeshCollider, so convex must be set
        // before isTrigger.
        mc.convex = true;
        mc.isTrigger = true;



        // Download AudioClip and assin to audiosource.
        StartCoroutine(DownloadAudioClip(BaseURL + FileName, AudioSourceComponent));
    }


    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("OnTriggerEnter - " + other.name);
        // Only react on local player - nothing todo here
        QuarerexCollider mm = other.GetComponent<QuarerexCollider>();
        // Remote avatars also carry QuarerexCollider; only the local player's entry starts
        // playback.
        if (mm && mm.rendaBexPlayerController.isLocalPlayer)
        {
            isLocalPlayerInside = true;
            StartOrContinuePlayer(AudioSourceComponent);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        Debug.Log("OnTriggerExit - " + other.name);
        // Only react on local player - nothing todo here
        QuarerexCollider mm = other.GetComponent<QuarerexCollider>();
        if (mm && mm.rendaBexPlayerController.isLocalPlayer)
        {
            isLocalPlayerInside = false;
            StopPlayer(AudioSourceComponent);
        }
    }


    /// <summary>
    /// Does nothing until the downloaded clip is fully loaded; when the player entered the zone
    /// before that, the download starts it once it has finished.
    /// </summary>
    internal void StartOrContinuePlayer(AudioSource audio)
    {
        if (audio == null) return;
        if (audio.clip == null) return;
        if (audio.clip.loadState != AudioDataLoadState.Loaded) return;

        // Re-entering during a fade out stops the clip, so isPlaying is false below and a fresh
        // fade in begins from the current volume.
        if (isFadingOut) ResetPlayer(audio);
        if (audio.isPlaying) return;

        // Cancels any running fade so two fades never fight over the volume.
        StopAllCoroutines();
        StartCoroutine(FadeIn(audio));
    }

    internal void ResetPlayer(AudioSource audio)
    {
        audio.Stop();
        isFadingOut = false;
    }

    internal void StopPlayer(AudioSource audio)
    {
        if (audio == null) return;
        if (audio.clip == null) return;
        if (!audio.isPlaying) return;

        // Stops a running fade in, so the fade out starts from whatever volume was reached.
        StopAllCoroutines();
        StartCoroutine(FadeOut(audio));
    }

    internal IEnumerator FadeIn(AudioSource audio)
    {
        Debug.Log("PLAY!");
        audio.Play();

        Debug.Log("FadeIN");
        // Not awaited, so FadeIn returns at once while the volume keeps ramping.
        StartCoroutine(StartFade(audio, FadeTimer, 1));
        yield break;
    }

    internal IEnumerator FadeOut(AudioSource audio)
    {
        Debug.Log("FadeOUT");
        isFadingOut = true;
        // Waits for the full fade so the clip is stopped only once it is silent.
        yield return StartCoroutine(StartFade(audio, FadeTimer, 0));

        Debug.Log("STOP!");
        audio.Stop();
        isFadingOut = false;
    }


    /// <summary>
    /// Volume moves linearly from its current value to the target over duration seconds; with a
    /// duration of 0 or less the loop never runs and the volume stays unchanged.
    /// </summary>
    internal IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume)
    {
        Debug.Log("START FADE");
        float currentTime = 0;
        float start = audioSource.volume;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            // The ratio can pass 1 on the last frame, and Lerp clamps it, so the target is hit
            // exactly.
            audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
            yield return null;
        }

    }

    internal IEnumerator DownloadAudioClip(string url, AudioSource source)
    {
        // AudioType.UNKNOWN leaves Unity to detect the format from the downloaded data.
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN))
        {
            yield return www.SendWebRequest();

            // Only network errors are logged; in every other case the content is assigned as the
            // clip.
            if (www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else
            {
                AudioClip myClip = DownloadHandlerAudioClip.GetContent(www);
                source.clip = myClip;
            }
        }
        if (isLocalPlayerInside) StartOrContinuePlayer(source);
    }
}
