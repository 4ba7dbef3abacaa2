/*
 * Shows one header string in a TextMeshPro label, either straight from each content reference or
 * from repeated HTTP GET requests. SetContent and UpdateContent store the contents and call
 * getTitle, which handles every entry by its source. Server entries start TimeBasedUpdate loops.
 * These loops share _pollGeneration, so a newer getTitle call retires the older loops. Optional
 * parameters are read only by SetContent: they tint the label's parent image, set
 * AlwaysFaceCamera, switch on a collider mode in which trigger entry reveals the canvas and an
 * overlay, or destroy the signal object.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Header_Text : BaseComponent
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject interactionCanvas;
        /// <summary>
        /// Instance created from interactionCanvas on trigger entry in collider mode. Entry only
        /// instantiates while this is null and exit destroys it, so at most one copy is kept.
        /// </summary>
        private GameObject _interactionCanvas;
        /// <summary>
        /// Incremented by every getTitle call. Each TimeBasedUpdate copies it when it starts and
        /// quits once the two differ, so only loops from the latest call keep polling.
        /// </summary>
        private int _pollGeneration = 0;
        /// <summary>
        /// Set by a collider:true parameter. The first child's Canvas then stays hidden until a
        /// collider enters the trigger.
        /// </summary>
        private bool TriggerOnColiderTrigger = false;
        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }
        /// <summary>
        /// Placeholders are checked before getTitle reads the references. In VR the parent's
        /// MeshCollider is switched off, which requires the parent to have one.
        /// </summary>
        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            CheckContentForPlaceHolders();
            getTitle(contents);
            parseOptionalParameters(OptionalParameters);
            if (RENDABEX.i4MEETING.PlatformHelper.RENDABEXPlatformHelper.IsVR)
            {
                transform.parent.GetComponent<MeshCollider>().enabled = false;
            }
        }

        /// <summary>
        /// Unlike SetContent, this neither rereads optional parameters nor rechecks placeholders.
        /// Each call reruns getTitle, so every server entry starts a new polling loop and loops
        /// started earlier stop.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            getTitle(contents);
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle(_enable, _animationTime);
            // Showing the header scrolls back to the top, since a normalized position of (0, 1) is
            // the top-left of a ScrollRect.
            if (_enable)
            {
                resetScroll();
            }
        }

        /// <summary>
        /// Each parameter is key:value, and both parts are compared in lower case, e.g.
        /// "AlwaysFaceCamera:TRUE" sets AlwaysFaceCamera to true. Unknown keys are ignored.
        /// </summary>
        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0)
            {
                return;
            }
            foreach (string parameter in _parameters)
            {
                string[] parameterParts = parameter.Split(':', System.StringSplitOptions.None);
                // A parameter without a colon ends parsing, so no parameter after it is applied.
                if (parameterParts.Length == 1)
                {
                    return;
                }
                if (parameterParts.Length > 1)
                {
                    parameterParts[1] = parameterParts[1].ToLower();
                }
                switch (parameterParts[0].ToLower())
                {
                    case "backgroundcolor":
                        Color newColor;
                        // Takes an HTML color string such as "#ff0000" or "red". A value that does
                        // not parse leaves the parent image's color as it was.
                        if (ColorUtility.TryParseHtmlString(parameterParts[1], out newColor))
                        {
                            text.transform.parent.gameObject.GetComponent<Image>().color = newColor;
                        }
                        break;
                    case "alwaysfacekamera":
                    case "alwaysfacecamera":
                        {
                            if (parameterParts[1] == "true")
                            {
                                AlwaysFaceCamera = true;
                            }
                            else
                            {
                                AlwaysFaceCamera = false;
                            }
                            break;
                        }
                    case "collider":
                        {
                            if (parameterParts[1] == "true")
                            {
                                TriggerOnColiderTrigger = true;
                                transform.GetChild(0).GetComponent<Canvas>().enabled = false;
                            }
                            break;
                        }
                    case "nosignal":
                        {
                            if (parameterParts[1] == "true" && rendabex_Signal != null)
                            {
                                Destroy(rendabex_Signal);
                            }
                            break;
                        }
                }
            }
        }

        private void getTitle(Content[] _contents)
        {
            // Raising the generation before new loops start makes every earlier TimeBasedUpdate
            // quit at its next check.
            _pollGeneration++;
            foreach (Content content in _contents)
            {
                // A reference without "://" is shown as literal text whatever its declared source,
                // e.g. "Welcome" becomes the header itself. With several entries each one writes
                // the label in turn, so the last write wins; every server entry runs its own loop.
                if (!content.ItemReference.Contains("://"))
                {
                    content.Source = Source.Local;
                }
                switch (content.Source)
                {
                    case Source.Internal:
                        setHeaderText(content.ItemReference);
                        break;
                    case Source.Local:
                        setHeaderText(content.ItemReference);
                        break;
                    case Source.Server:
                        StartCoroutine(TimeBasedUpdate(content.ItemReference, content.RepeateAfter));
                        break;
                    case Source.Test:
                        setHeaderText("Das ist ein super Header");
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// Fetches url, shows the response body as the header, waits time seconds and then starts a
        /// fresh copy of itself. For example, time 5 refreshes every five seconds and time 0
        /// fetches once. Any status other than 200 is logged and ends the loop with no retry.
        /// </summary>
        IEnumerator TimeBasedUpdate(string url, float time)
        {
            int generation = _pollGeneration;
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            // Checked after the response arrives, so an older loop cannot overwrite text set by a
            // newer getTitle call.
            if (generation != _pollGeneration)
            {
                www.Dispose();
                yield break;
            }
            if (www.responseCode != 200)
            {
                Debug.Log("Error: Responecode" + www.responseCode);
                www.Dispose();
                yield break;
            }
            else
            {
                try
                {
                    setHeaderText(www.downloadHandler.text);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("Error at DeserializeObject : " + ex.Message);
                }
            }
            www.Dispose();
            yield return new WaitForSeconds(time);
            if (time == 0) yield break;
            // Checked again after the wait. The next copy then captures the same value, since that
            // value is still current.
            if (generation != _pollGeneration) yield break;
            StartCoroutine(TimeBasedUpdate(url, time));
        }

        private void setHeaderText(string _text)
        {
            text.text = _text;
        }


        /// <summary>
        /// Reacts to any collider. In collider mode it shows the first child's Canvas and creates a
        /// single screen-space overlay copy of interactionCanvas at sorting order 100.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (TriggerOnColiderTrigger)
            {
                transform.GetChild(0).GetComponent<Canvas>().enabled = true;
            }
            if (_interactionCanvas == null && TriggerOnColiderTrigger)
            {
                _interactionCanvas = Instantiate(interactionCanvas);
                _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
            }
        }

        /// <summary>
        /// Hides the child canvas again in collider mode, and destroys the overlay copy in any
        /// mode.
        /// </summary>
        private void OnTriggerExit(Collider other)
        {
            if (TriggerOnColiderTrigger)
            {
                transform.GetChild(0).GetComponent<Canvas>().enabled = false;
            }
            if (_interactionCanvas != null)
            {
                Destroy(_interactionCanvas);
            }
        }

        private void resetScroll()
        {
            scrollRect.normalizedPosition = new Vector2(0f, 1f);
        }

        public override void DownloadFile()
        {

        }

        /// <summary>
        /// When CheckContentForPlaceHolders reports true, the stored contents are reloaded through
        /// UpdateContent, which also restarts server polling.
        /// </summary>
        public override void UpdatePlaceHolders()
        {
            if (CheckContentForPlaceHolders())
            {
                UpdateContent(contents, OptionalParameters);
            }
        }
    }
}
