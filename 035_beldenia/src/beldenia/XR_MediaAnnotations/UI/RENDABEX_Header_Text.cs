/*
 * Shows an annotation's text header, either as a string taken from the content or as text
 * downloaded from a URL and optionally fetched again on a timer. SetContent sets the text and then
 * applies optional parameters for background colour, camera facing, trigger-driven visibility and
 * removing the signal object. UpdateContent only resets the text. With collider:true, the first
 * child's Canvas stays hidden until something enters this object's trigger, which also spawns an
 * interaction overlay, and leaving hides both again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using beldenia.XR_MediaAnnotations.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Header_Text : BaseComponent
    {
        #region Serializable Fields

        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject interactionCanvas;

        #endregion

        #region private

        private GameObject _interactionCanvas;
        /// <summary>
        /// Set only by collider:true. No parameter clears it once set.
        /// </summary>
        private bool TriggerOnColiderTrigger;

        #endregion


        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {
            getTitle(_contents);
            parseOptionalParameters(_optionalParameters);
        }

        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            getTitle(_contents);
        }

        /// <summary>
        /// base.Toggle receives its default arguments. The scroll position is reset only when
        /// enabling.
        /// </summary>
        internal override void Toggle(bool _enable, float _animationTime = 0)
        {
            base.Toggle();
            if (_enable == true)
            {
                resetScroll();
            }
        }

        /// <summary>
        /// Each parameter is key:value with the value lowercased. A parameter without ':' ends
        /// parsing, so in ["nosignal", "backgroundcolor:#ff0000"] the colour is never applied.
        /// </summary>
        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0)
            {
                return;
            }

            foreach (var _parameter in _parameters)
            {
                var param = _parameter.Split(':');
                if (param.Length == 1)
                {
                    return;
                }
                
                if (param.Length > 1)
                {
                    param[1] = param[1].ToLower();
                }
                
                switch (param[0].ToLower())
                {
                    case "backgroundcolor":
                        // An unparsable colour skips to the next parameter. ColorUtility accepts
                        // lowercase hex and colour names.
                        if (!ColorUtility.TryParseHtmlString(param[1], out Color color))
                        {
                            continue;
                        }

                        // The colour goes on the Image of the text's parent.
                        text.transform.parent.gameObject.GetComponent<Image>().color = color;

                        break;
                    
                    case "alwaysfacekamera":
                        if (param[1] == "true")
                        {
                            AlwaysFaceCamera = true;
                        }
                        else
                        {
                            AlwaysFaceCamera = false;
                        }

                        break;
                    case "collider":
                        if (param[1] == "true")
                        {
                            TriggerOnColiderTrigger = true;
                            // Hides the first child's Canvas until OnTriggerEnter shows it.
                            transform.GetChild(0).GetComponent<Canvas>().enabled = false;
                        }

                        break;
                    case "nosignal":
                        if (param[1] == "true" && rendabex_Signal!=null)
                        {
                            Destroy(rendabex_Signal);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// A reference without "://" is switched to Local on the shared Content and shown as is,
        /// even if it was marked Server. Only URLs reach the download path.
        /// </summary>
        private void getTitle(Content[] _contents)
        {
            foreach (var _content in _contents)
            {
                if (!_content.ItemReference.Contains("://"))
                {
                    _content.Source = Source.Local;
                }

                switch (_content.Source)
                {
                    case Source.Internal:
                        setHeaderText(_content.ItemReference);
                        break;
                    case Source.Local:
                        setHeaderText(_content.ItemReference);
                        break;
                    case Source.Server:
                        StartCoroutine(TimeBasedUpdate(_content.ItemReference, _content.RepeateAfter));
                        break;
                    case Source.Test:
                        setHeaderText("Das ist ein super Header");
                        break;
                }
            }
        }

        /// <summary>
        /// A non-200 response logs the code and stops, and no retry follows. On success the body
        /// becomes the header. After waiting `time` seconds, a value of 0 ends the cycle. Any other
        /// value starts a fresh coroutine, so RepeateAfter 30 fetches about every 30 seconds plus
        /// the request time.
        /// </summary>
        private IEnumerator TimeBasedUpdate(string url, float time)
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            if (www.responseCode != 200)
            {
                Debug.Log("Error: Responecode" + www.responseCode);
                www.Dispose();
                yield break;
            }

            try
            {
                // A failure while setting the text is logged without stopping the refresh cycle.
                setHeaderText(www.downloadHandler.text);
            }
            catch (Exception e)
            {
                Debug.Log("Error at DeserializeObject : " + e.Message);
            }


            www.Dispose();
            yield return new WaitForSeconds(time);
            if (time == 0)
            {
                yield break;
            }

            StartCoroutine(TimeBasedUpdate(url, time));
        }

        private void setHeaderText(string _text)
        {
            text.text = _text;
        }


        /// <summary>
        /// Reacts to any collider entering, with no player check. The overlay is created only once
        /// while it exists.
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
        /// Hides the canvas only in collider mode. The overlay is destroyed whenever one exists.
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
        
        /// <summary>
        /// A normalized position of (0, 0) is the bottom-left of the ScrollRect's content.
        /// </summary>
        private void resetScroll()
        {
            scrollRect.normalizedPosition = Vector2.zero;
        }

        /// <summary>
        /// Intentionally empty. Server text is fetched by TimeBasedUpdate.
        /// </summary>
        public override void DownloadFile()
        {
        }
    }
}
