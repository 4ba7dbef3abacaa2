/*
 * Darkens a full-screen image when the OnFadeOutCamera character event fires while this component
 * is enabled, then clears it again.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.VR.Common
{
    public class RENDABEXCameraFader : MonoBehaviour
    {
        [SerializeField] private Image BackScreen;

        private void OnEnable()
        {
            RENDABEXCharacterEvents.OnFadeOutCamera += FadeOut;
        }

        private void OnDisable()
        {
            RENDABEXCharacterEvents.OnFadeOutCamera -= FadeOut;
        }

        private void Start()
        {
            if(BackScreen)
                BackScreen.color = new Color(0,0,0,0);
        }

        IEnumerator Fade(float time)
        {
            float takenTime = 0f;
            WaitForEndOfFrame Wait = new WaitForEndOfFrame();

            while(takenTime <= time)
            {
                // Alpha starts at 0.1 and rises by takenTime / time; with the default 0.5 s, it is
                // 0.6 after 0.25 s. Once time has passed, the image turns fully transparent at
                // once rather than fading back.
                BackScreen.color = new Color(0, 0, 0, (takenTime / time)  + 0.1f);
                yield return Wait;
                takenTime += Time.deltaTime;
            }
            BackScreen.color = new Color(0, 0, 0, 0);
        }

        public void FadeOut(float time = .5f)
        {
            if (BackScreen)
                StartCoroutine(Fade(time));
        }
    }
}
