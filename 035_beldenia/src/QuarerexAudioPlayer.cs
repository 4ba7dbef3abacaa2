/*
 * Turns the object it sits on into an invisible trigger zone that loops a streamed audio clip
 * while the local player is inside. Start configures an added AudioSource, hides the mesh, keeps
 * or adds a convex trigger MeshCollider, and then starts downloading a clip whose URL ends in the
 * object's name. Enter and exit events from a QuarerexCollider with a local player controller set
 * isLocalPlayerInside and fade the volume in or out over FadeTimer seconds. The fades share the
 * isFadingOut flag. Starting a fade first stops every coroutine on this component, so only the
 * latest direction applies.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class QuarerexAudioPlayer : MonoBehaviour
{
    [SerializeField]
    private string BaseURL = "https://openworld.example:5443/audio/";
    [SerializeField]
    private float FadeTimer = 2;

    /// <summary>
    /// Set from the GameObject's name in Start and appended to BaseURL, so the object's name must
    /// match the file on the server.
    /// </summary>
    private string FileName;

    private AudioSource AudioSourceComponent;


    /// <summary>
    /// True only while FadeOut runs. StartOrContinuePlayer checks it to stop a clip that is still
    /// fading out, so the clip can restart with a fresh fade-in.
    /// </summary>
    private bool isFadingOut = false;

    /// <summary>
    /// Set and cleared only by the local player's trigger events, and read again at the end of
    /// DownloadAudioClip.
    /// </summary>
    private bool isLocalPlayerInside = false;

    private void Start()
    {
        FileName = gameObject.name;
        AudioSourceComponent = gameObject.AddComponent<AudioSource>();

        AudioSourceComponent.spatialBlend = 0;
        AudioSourceComponent.loop = true;
        AudioSourceComponent.spatialBlend = 1;
        AudioSourceComponent.dopplerLevel = 0;
        // Starts silent so the first fade-in rises from zero.
        AudioSourceComponent.volume = 0;
        AudioSourceComponent.rolloffMode = AudioRolloffMode.Linear;
        var scale = gameObject.transform.localScale;
        // Linear rolloff reaches silence at 1.5 times the largest axis of the local scale; for
        // example, scale (4, 2, 10) gives maxDistance 15.
        AudioSourceComponent.maxDistance = Mathf.Max(Mathf.Max(scale.x, scale.y), scale.z) * 1.5f;
        MeshRenderer mesh = gameObject.GetComponent<MeshRenderer>();
        if (mesh)
        {
            mesh.enabled = false;
        }

        MeshCollider meshCollider = null;
        // Every collider except MeshColliders is destroyed, so only the mesh shape decides entry.
        // If several MeshColliders exist, the last one found is the one made a trigger.
        var collider_list = gameObject.GetComponents<Collider>();
        foreach (var collider in collider_list)
        {
            if (collider.GetType() != typeof(MeshCollider))
            {
                Destroy(collider);
            }
            else
            {
                meshCollider = (MeshCollider)collider;
            }
        }
        if (!meshCollider)
        {
            meshCollider = gameObject.AddComponent<MeshCollider>();
        }
        // Unity only lets a MeshCollider act as a trigger when it is convex.
        meshCollider.convex = true;
        meshCollider.isTrigger = true;

        // Started last, so the download runs against a fully configured source.
        StartCoroutine(
            DownloadAudioClip(BaseURL + FileName, AudioSourceComponent)
        );
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("OnTriggerEnter - " + other.name);
        var quarerexCollider = other.GetComponent<QuarerexCollider>();
        // Only the local player's collider counts, so other players passing through do not start
        // or stop this client's audio.
        if (quarerexCollider && quarerexCollider.rendaBexPlayerController.isLocalPlayer)
        {
            isLocalPlayerInside = true;
            StartOrContinuePlayer(AudioSourceComponent);
        }

    }
    void OnTriggerExit(Collider other)
    {
        Debug.Log("OnTriggerExit - " + other.name);
        var quarerexCollider = other.GetComponent<QuarerexCollider>();
        if (quarerexCollider && quarerexCollider.rendaBexPlayerController.isLocalPlayer)
        {
            isLocalPlayerInside = false;
            StopPlayer(AudioSourceComponent);
        }
    }

    internal void StartOrContinuePlayer(AudioSource audio)
    {
        if (audio == null) return;
        if (audio.clip == null) return;
        // Entering before the download ends plays nothing here; the download starts it once loading
        // finishes.
        if (audio.clip.loadState != AudioDataLoadState.Loaded) return;
        // A clip that is still fading out is stopped here, so the isPlaying check below lets a new
        // fade-in restart it from its current, partly lowered volume.
        if (isFadingOut) ResetPlayer(audio);
        if (audio.isPlaying) return;
        // This cancels a running fade-out and its volume ramp, so neither can stop or lower the
        // clip after the fade-in begins.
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
        // Nothing to fade if the clip never started, for example when the player leaves before
        // loading finished.
        if (!audio.isPlaying) return;
        StopAllCoroutines();
        StartCoroutine(FadeOut(audio));
    }

    internal IEnumerator FadeIn(AudioSource audio)
    {
        Debug.Log("PLAY!");
        audio.Play();
        Debug.Log("FadeIN");
        // The ramp runs as its own coroutine and FadeIn returns at once, so a later
        // StopAllCoroutines also cancels the ramp.
        StartCoroutine(StartFade(audio, FadeTimer, 1));
        yield break;
    }

    internal IEnumerator FadeOut(AudioSource audio)
    {
        Debug.Log("FadeOUT");
        isFadingOut = true;
        // This waits for the ramp to reach zero before stopping, unless another call cancels the
        // coroutine first.
        yield return StartCoroutine(StartFade(audio, FadeTimer, 0));
        Debug.Log("STOP!");
        audio.Stop();
        isFadingOut = false;
    }

    /// <summary>
    /// Lerps from the current volume, not from zero, so an interrupted fade continues smoothly. For
    /// example, volume 0.4, target 1 and duration 2 give 0.7 after one second. The last frame
    /// pushes currentTime past duration, and Lerp clamps t to 1, so the target is reached exactly.
    /// A duration of 0 or less leaves the volume unchanged.
    /// </summary>
    internal IEnumerator StartFade(AudioSource audioSource, float duration, float targetVolume)
    {
        Debug.Log("START FADE");
        float currentTime = 0;
        float start = audioSource.volume;

        while (currentTime < duration)
        {
            currentTime += Time.deltaTime;
            audioSource.volume = Mathf.Lerp(start, targetVolume, currentTime / duration);
            yield return null;
        }
    }

    internal IEnumerator DownloadAudioClip(string url, AudioSource source)
    {
        // The using block disposes the request once the clip has been taken from it.
        using (var www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN))
        {
            yield return www.SendWebRequest();
            // On a network error the clip stays null, so StartOrContinuePlayer returns early and
            // the zone stays silent.
            if (www.isNetworkError)
            {
                Debug.Log(www.error);
            }
            else
            {
                var clip = DownloadHandlerAudioClip.GetContent(www);
                source.clip = clip;
            };
        };
        // Runs whether or not the request succeeded.
        if (isLocalPlayerInside) StartOrContinuePlayer(source);
    }

}
