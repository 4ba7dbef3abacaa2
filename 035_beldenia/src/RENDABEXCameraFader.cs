/*
 * Darkens a black UI image over a given time and then clears it: Start makes the image
 * transparent, and FadeOut starts a coroutine that raises its alpha each frame and sets it back to
 * zero once the time has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXCameraFader : MonoBehaviour
{
    [SerializeField]
    private Image BackScreen;

    private void Start()
    {
        if (BackScreen)
        {
            BackScreen.color = new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// Fades the UI element over time
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    private IEnumerator Fade(float time)
    {

        float takenTime = 0;

        WaitForEndOfFrame waitTime = new WaitForEndOfFrame();

        while (takenTime <= time)
        {
            // Alpha starts at 0.1 and climbs linearly; with time 0.5, after 0.25 s it is 0.25 /
            // 0.5 + 0.1 = 0.6.
            BackScreen.color = new Color(0, 0, 0, (takenTime / time) + 0.1f);

            yield return waitTime;

            takenTime += Time.deltaTime;
        }

        BackScreen.color = new Color(0, 0, 0, 0);
    }

    /// <summary>
    /// Starts the FadeOut
    /// </summary>
    /// <param name="time"></param>
    public void FadeOut(float time = 0.5f)
    {
        if (BackScreen)
        {
            StartCoroutine(Fade(time));
        }
    }

}
