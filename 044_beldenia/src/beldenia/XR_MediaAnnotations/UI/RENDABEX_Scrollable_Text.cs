/*
 * Shows text content in a scrollable TextMeshPro panel. SetContent stores the contents and
 * optional parameters, checks placeholders, writes each local item's reference into the text, then
 * applies "key:value" parameters for background color, camera facing, collider trigger and signal
 * removal. UpdateContent and UpdatePlaceHolders refresh only the text. When the collider parameter
 * is on, entering the trigger spawns one screen overlay copy of interactionCanvas, and leaving
 * destroys it. TimeBasedUpdate fetches JSON from a URL and formats its entries into the text,
 * optionally repeating after a delay.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Scrollable_Text : BaseComponent
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject interactionCanvas;

        /// <summary>
        /// Holds the spawned overlay copy, and null when none exists, so at most one copy is alive
        /// at a time.
        /// </summary>
        private GameObject _interactionCanvas;

        /// <summary>
        /// Set only by the "collider" parameter, and gates whether OnTriggerEnter spawns the
        /// overlay.
        /// </summary>
        private bool TriggerOnColiderTrigger;

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            CheckContentForPlaceHolders();
            getBody(contents);
            parseOptionalParameters(OptionalParameters);
        }

        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            // Placeholders and parameters are not processed here, so the color and flags applied
            // by SetContent stay as they were.
            getBody(contents);
        }

        internal override void Toggle(bool _enable = true, float _animationTime = 0.5F)
        {
            base.Toggle(_enable, _animationTime);
            // Scrolling resets only when showing, so a reopened panel starts at the first line.
            if (_enable) resetScroll();
        }

        private void getBody(Content[] _contents)
        {
            // Each local item overwrites the text, so with several local items the last one is
            // what shows.
            foreach (Content content in _contents)
            {
                switch (content.Source)
                {
                    case Source.Local:
                        setBodyText(content.ItemReference);
                        break;

                    case Source.Server:
                        Debug.LogWarning("Not implemented yet!");
                        break;

                    default:
                        break;
                }
            }
        }

        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0)
                return;

            foreach (var param in _parameters)
            {
                // For example "backgroundColor:#FF0000" gives key "backgroundColor" and value
                // "#FF0000", and both are lowercased before matching.
                string[] temp = param.Split(':');
                if (temp.Length > 1)
                    temp[1] = temp[1].ToLower();
                switch (temp[0].ToLower())
                {
                    case "backgroundcolor":
                        Color color;
                        // A color that does not parse skips to the next parameter and leaves the
                        // image color unchanged.
                        if (!ColorUtility.TryParseHtmlString(temp[1], out color))
                            continue;
                        scrollRect.gameObject.GetComponent<Image>().color = color;
                        break;

                    case "alwaysfacekamera":
                    case "alwaysfacecamera":
                        // Any value other than "true", in any letter case, turns the flag off.
                        AlwaysFaceCamera = (temp[1] == "true") ? true : false;
                        break;

                    case "collider":
                        TriggerOnColiderTrigger = (temp[1] == "true") ? true : false;
                        break;

                    case "nosignal":
                        if (temp[1] == "true")
                            if (rendabex_Signal != null)
                                Destroy(rendabex_Signal);
                        break;

                    default:
                        break;
                }
            }
        }

        private void setBodyText(string _text)
        {
            text.text = _text;
        }

        private void setBodyListe(string _text)
        {
            StartCoroutine(TimeBasedUpdate(_text));
        }

        private void OnTriggerEnter(Collider other)
        {
            // Further entries while an overlay exists do nothing, so repeated contacts create no
            // duplicates.
            if (_interactionCanvas == null && TriggerOnColiderTrigger)
            {
                _interactionCanvas = Instantiate(interactionCanvas);

                // Screen-space overlay mode with sorting order 100 draws it above overlay canvases
                // that have a lower order.
                _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (_interactionCanvas != null)
            {
                // Once the object is destroyed, Unity's overloaded null check makes the field
                // compare equal to null, so a later entry can spawn a new overlay.
                Destroy(_interactionCanvas);
            }
        }

        private IEnumerator TimeBasedUpdate(string url, float time = 0.0f)
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            yield return www.SendWebRequest();

            // Any status other than 200 is logged and ends the coroutine without touching the
            // text.
            if (www.responseCode != 200)
            {
                Debug.Log("Error: Responecode" + www.responseCode);
                www.Dispose();
                yield break;
            }
            try
            {
                dynamic d = JsonConvert.DeserializeObject(www.downloadHandler.text);
                string content = "";
                // Expects a JSON object with an "aktien" array. Each entry becomes a line "time |
                // name: price currency", followed by a dashed separator line.
                for (var i = 0; i < d.aktien.Count; i++)
                {
                    content += d.aktien[i].time + " | " + d.aktien[i].name + ": " + d.aktien[i].price + " " + d.aktien[i].currency + "\n";
                    content += "------------\n";
                }
                setBodyText(content);
            }
            catch (Exception ex)
            {
                Debug.Log("Error at DeserializeObject : " + ex.Message);
            }

            www.Dispose();

            // With the default time of 0 the coroutine ends after one fetch. A positive time
            // starts a fresh fetch after waiting that many seconds, and this repeats.
            yield return new WaitForSeconds(time);
            if (time == 0.0f)
                yield break;

            StartCoroutine(TimeBasedUpdate(url, time));
        }

        private void resetScroll()
        {
            // Moves the view to the top-left end of the scroll range.
            scrollRect.normalizedPosition = new Vector2(0f, 1f);
        }

        public override void DownloadFile()
        {
        }

        public override void UpdatePlaceHolders()
        {
            // Text is refreshed only when the placeholder check returns true.
            if (CheckContentForPlaceHolders()) UpdateContent(contents, OptionalParameters);
        }
    }
}
