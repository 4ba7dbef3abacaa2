/*
 * Shows a text panel whose text comes from content entries and from "key:value" options.
 * SetContent stores the contents and options, checks placeholders, fills the text through
 * getTitle, raises the canvas sorting order and then parses the options. UpdateContent only stores
 * the new data and refills the text. Text from a server source is fetched by a polling coroutine
 * that reloads at a fixed interval. A shared generation counter lets each getTitle call retire the
 * polls started before it. Because options are parsed after getTitle, an annotreference option
 * replaces an internal or local title until a server poll overwrites it.
 */
using Newtonsoft.Json;
using RENDABEX.i4MEETING.Network.Placeholder;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Signal : BaseComponent
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private ScrollRect scrollRect;
        /// <summary>
        /// Raised by every getTitle call. Each poll keeps the value it started with and stops once
        /// the two differ, so loading new content retires older polls.
        /// </summary>
        private int _pollGeneration = 0;

        protected override void OnDisable()
        {
            base.OnDisable();

        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }


        public override void SetContent(Content[] _contents, string[] _optionalParameters)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            CheckContentForPlaceHolders();
            getTitle(contents);
            Canvas.sortingOrder = 110;
            // This runs only from SetContent, so options such as scale are not applied again by
            // UpdateContent.
            parseOptionalParameters(OptionalParameters);
        }

        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            getTitle(contents);
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle(_enable, _animationTime);
            if (_enable)
                resetScroll();
        }

        private void parseOptionalParameters(string[] _parameters)
        {
            // Each option is split on ':', so only the text between the first and second colon is
            // used as the value. Key and value are lower-cased, so "Collider:TRUE" matches the
            // "true" check.
            if (_parameters == null || _parameters.Length == 0)
                return;

            foreach (var _option in _parameters)
            {
                string[] splitedString = _option.Split(':');
                if (splitedString.Length > 1)
                    splitedString[1] = splitedString[1].ToLower();
                switch (splitedString[0].ToLower())
                {
                    case "bodybackgroundcolor":
                        Color color;
                        if (ColorUtility.TryParseHtmlString(splitedString[1], out color))
                            text.transform.parent.gameObject.GetComponent<Image>().color = color;
                        break;
                    case "alwaysfacecamera":
                    case "alwaysfacekamera":
                        if (splitedString[1] == "true")
                            AlwaysFaceCamera = true;
                        else
                            AlwaysFaceCamera = false;
                        break;
                    case "collider":
                        if (splitedString[1] == "true")
                        {
                            SetColliderState(true);
                            // With the collider active, the canvas on the first child is hidden.
                            transform.GetChild(0).GetComponent<Canvas>().enabled = false;
                        } else { SetColliderState(false); }
                        break;
                    case "scale":
                        // This multiplies the current scale instead of setting it. For example,
                        // scale:2 applied to a scale of 1.5 gives 3, and every SetContent call
                        // multiplies again.
                        float scaleFloat = float.Parse(splitedString[1]);
                        transform.localScale = new Vector3(transform.localScale.x * scaleFloat, transform.localScale.y * scaleFloat, transform.localScale.z * scaleFloat);
                        break;
                    case "seethrough":
                        if (splitedString[1] == "true")
                            Canvas.gameObject.layer = 16;
                        break;
                    case "annotreference":
                        if (splitedString[1] != "")
                        {
                            // The value was lower-cased above before its escape sequences are
                            // expanded, so the shown text is lower-case.
                            string input = System.Text.RegularExpressions.Regex.Unescape(splitedString[1]);
                            text.text = input;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Every content entry is applied in order, so with several entries the last one set wins;
        /// server entries each start their own refresh loop, and loops started earlier stop.
        /// </summary>
        private void getTitle(Content[] _contents)
        {
            _pollGeneration++;
            foreach (Content _content in _contents)
            {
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
                        setHeaderText("!");
                        break;
                }
            }
        }

        private IEnumerator TimeBasedUpdate(string url, float time)
        {
            // Captured before the request, so a response that arrives after a newer getTitle call
            // is dropped instead of overwriting fresher text.
            int generation = _pollGeneration;
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();
            if (generation != _pollGeneration)
            {
                www.Dispose();
                yield break;
            }
            // A status other than 200 is logged and ends this poll; this loop makes no further
            // attempt for that URL.
            if (www.responseCode != 200)
            {
                Debug.Log("Error: Responecode" + www.responseCode.ToString());
                www.Dispose();
                yield break;
            }

            try
            {
                // The response body is shown as-is, without parsing.
                setHeaderText(www.downloadHandler.text);
            }
            catch (Exception e)
            {
                Debug.LogError("Error at DeserializeObject : " + e.Message);
            }
            www.Dispose();
            // With time 30, the text is fetched, shown, and fetched again 30 seconds later. With
            // time 0, the loop ends after this single fetch.
            yield return new WaitForSeconds(time);
            if (time == 0)
                yield break;
            if (generation != _pollGeneration)
                yield break;
            // The next round is a fresh coroutine that captures the current generation, which the
            // check above has shown still equals this one.
            StartCoroutine(TimeBasedUpdate(url, time));
        }

        private void setHeaderText(string _text)
        {
            text.text = _text;
        }

        private void resetScroll()
        {
            // Zero moves the view to the bottom-left of the content, so each enable starts from
            // the same place.
            scrollRect.normalizedPosition = Vector2.zero;
        }

        /// <summary>
        /// Hier wird die Größe auf die Media App angepasst
        /// </summary>
        /// <param name="_targetRootObject"></param>
        public override void SetSize(GameObject _targetRootObject)
        {
            // Width comes from the mesh's Y span and height from its Z span, each times 100. For
            // example, bounds from -0.5 to 0.5 give 100 units.
            CanvasRectTransform.sizeDelta = new Vector2((
                _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y - _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y) * 100,
                (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z - _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z) * 100);
        }


        public override void DownloadFile()
        {
        }


        public override void UpdatePlaceHolders()
        {
            // Reloading through UpdateContent raises the generation, so polls for the old content
            // stop.
            if (CheckContentForPlaceHolders())
            {
                UpdateContent(contents, OptionalParameters);
            }
        }
    }
}
