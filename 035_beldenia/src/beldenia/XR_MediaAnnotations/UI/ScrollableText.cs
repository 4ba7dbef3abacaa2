/*
 * Shows a header and a body text, each picked from a Content array by its content type, and
 * applies only text held inline in the content. SetContent sets both texts and then applies the
 * optional colour parameters. UpdateContent refreshes the texts only, so the colours stay as they
 * were. With no usable header, the header's parent object is hidden, and enabling the component
 * resets the scroll position.
 */
using System;
using beldenia.XR_MediaAnnotations.Core;
using beldenia.XR_MediaAnnotations.Core.Content_Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using beldenia.XR_MediaAnnotations.Serialization;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class ScrollableText : BaseComponent
    {
        [SerializeField]
        private TextMeshProUGUI headerText;
        [SerializeField]
        private TextMeshProUGUI bodyText;
        [SerializeField]
        private ScrollRect scrollRect;
        
        public override void SetContent(Content[] _contents, string[] _optionalParameters = null)
        {
            getTitle(_contents);
            getBody(_contents);
            parseOptionalParameters(_optionalParameters);
        }

        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            getTitle(_contents);
            getBody(_contents);
        }

        private void getTitle(Content[] _contents)
        {
            // The header shows only if an entry of the Header type exists and its reference text
            // is non-empty. Otherwise the header's parent object, which also holds the header
            // background, is hidden.
            bool _show = _contents.TryGet(out var _title, x => x.Type == ScrollableTextContentTypes.Header) && !string.IsNullOrEmpty(_title.ItemReference);
            headerText.transform.parent.gameObject.SetActive(_show);

            if (_show)
            {
                // Only the Internal source writes text. Local and Server only log a warning and
                // keep the previous text, and None does nothing.
                switch (_title.Source)
                {
                    case Source.None: break;
                    case Source.Internal:
                        SetHeaderText(_title.ItemReference);
                        break;
                    case Source.Local:
                        Debug.LogWarning("Not implemented yet!");
                        break;
                    case Source.Server:
                        Debug.LogWarning("Not implemented yet!");
                        break;
                }
            }
        }

        private void getBody(Content[] _contents)
        {
            // Unlike the header, a missing or empty body hides nothing: it only logs a warning and
            // keeps the current body text.
            if (_contents.TryGet(out var _body, x => x.Type == ScrollableTextContentTypes.Body) && !string.IsNullOrEmpty(_body.ItemReference))
            {
                switch (_body.Source)
                {
                    case Source.None: break;
                    case Source.Internal:
                        SetBodyText(_body.ItemReference);
                        break;
                    case Source.Local:
                        Debug.LogWarning("Not implemented yet!");
                        break;
                    case Source.Server:
                        Debug.LogWarning("Not implemented yet!");
                        break;
                }
            }
            else
            {
                Debug.LogWarning("There is no content for the body!", this);
            }
        }
        
        private void parseOptionalParameters(string[] _parameters)
        {
            // Null or empty parameter arrays leave both background colours untouched.
            if (_parameters == null || _parameters.Length == 0)
            {
                return;
            }

            foreach (string _parameter in _parameters)
            {
                // Each parameter must have the form name:value, for example
                // "BodyBackgroundColor:#336699" splits into two parts. Values that contain another
                // colon, and unknown names, are skipped.
                string[] _data = _parameter.Split(':');

                if (_data.Length == 2)
                {
                    switch (_data[0])
                    {
                        case "BodyBackgroundColor":
                            // A colour string that can't be parsed is ignored without a warning,
                            // and the existing colour stays.
                            if (ColorUtility.TryParseHtmlString(_data[1], out var _color))
                            {
                                scrollRect.gameObject.GetComponent<Image>().color = _color;
                            }
                            break;
                        case "HeaderBackgroundColor":
                            if (ColorUtility.TryParseHtmlString(_data[1], out var _headerColor))
                            {
                                headerText.transform.parent.gameObject.GetComponent<Image>().color = _headerColor;
                            }
                            break;
                    }
                    
                }
            }
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle();
            // Only enabling resets the scroll; disabling keeps the current position.
            if (_enable)
            {
                resetScroll();
            }
        }

        public void SetBodyText(string _text)
        {
            bodyText.text = _text;
        }
        
        public void SetHeaderText(string _text)
        {
            headerText.text = _text;
        }
        
        public string GetText()
        {
            return bodyText.text;
        }

        private void resetScroll()
        {
            // Zero on both axes is the bottom-left end of the ScrollRect's content.
            scrollRect.normalizedPosition = Vector2.zero;
        }
        
        /// <summary>
        /// Both overrides are empty, so this component does no resizing and no downloading.
        /// </summary>
        public override void SetSize(GameObject _targetRootObject) { }

        public override void DownloadFile() { }
    }
}
