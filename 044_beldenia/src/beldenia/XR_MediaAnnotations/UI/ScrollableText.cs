/*
 * Shows a header and a scrollable body taken from Content items of type Header and Body.
 * SetContent stores the data, resolves placeholder URLs, fills both texts and applies colour
 * parameters. UpdateContent refills the texts only, and placeholder events re-enter it through
 * UpdatePlaceHolders when a URL changed. Only Internal sources write text; Local and Server only
 * log a warning. Showing the panel resets the scroll position.
 */
using System;
using beldenia.XR_MediaAnnotations.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class ScrollableText : BaseComponent
    {
        [SerializeField] private TextMeshProUGUI headerText;
        [SerializeField] private TextMeshProUGUI bodyText;
        [SerializeField] private ScrollRect scrollRect;

        /// <summary>
        /// These overrides only call the base methods, which keeps the placeholder event
        /// subscription.
        /// </summary>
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
            getTitle(contents);
            getBody(contents);
            parseOptionalParameters(OptionalParameters);
        }

        /// <summary>
        /// Unlike SetContent, this neither re-resolves placeholders nor reapplies colour
        /// parameters, so earlier colours stay in place.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            OptionalParameters = _optionalParameters;
            getTitle(contents);
            getBody(contents);
        }

        /// <summary>
        /// The header's parent object is hidden when there is no Header item or its ItemReference
        /// is null or empty, and shown otherwise.
        /// </summary>
        private void getTitle(Content[] _contents)
        {
            var header = _contents.TryGet(out var content, x => x.Type == Core.Content_Types.ScrollableTextContentTypes.Header) && !string.IsNullOrEmpty(content.ItemReference);
            headerText.transform.parent.gameObject.SetActive(header);
            if (!header)
                return;
            switch (content.Source)
            {
                case Source.Internal:
                    SetHeaderText(content.ItemReference);
                    break;
                case Source.Local:
                    Debug.LogWarning("Not implemented yet!");
                    break;
                case Source.Server:
                    Debug.LogWarning("Not implemented yet!");
                    break;
            }
        }

        /// <summary>
        /// When no usable Body item exists, only a warning is logged; unlike the header, the body
        /// stays visible with its previous text.
        /// </summary>
        private void getBody(Content[] _contents)
        {
            if (_contents.TryGet(out var content, x => x.Type == Core.Content_Types.ScrollableTextContentTypes.Body) &&
                !string.IsNullOrEmpty(content.ItemReference))
            {
                switch (content.Source)
                {
                    case Source.Internal:
                        SetBodyText(content.ItemReference);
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

        /// <summary>
        /// Each parameter must be "Name:value" with exactly one colon, such as
        /// "HeaderBackgroundColor:#FF0000"; a value containing another colon, an unknown name or a
        /// colour that fails HTML parsing leaves everything unchanged.
        /// </summary>
        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0)
            {
                return;
            }

            foreach (var param in _parameters)
            {
                var paramType = param.Split(':');

                if (paramType.Length == 2)
                    switch (paramType[0])
                    {
                        case "BodyBackgroundColor":
                            if (ColorUtility.TryParseHtmlString(paramType[1], out var bodyBackgroundColor))
                            {
                                // The body colour goes on the Image of the ScrollRect's object,
                                // and the header colour on the Image of the header text's parent.
                                scrollRect.gameObject.GetComponent<Image>().color = bodyBackgroundColor;
                            }

                            break;
                        case "HeaderBackgroundColor":
                            if (ColorUtility.TryParseHtmlString(paramType[1], out var headerBackgroundColor))
                            {
                                headerText.transform.parent.gameObject.GetComponent<Image>().color =
                                    headerBackgroundColor;
                            }

                            break;
                    }
            }
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle(_enable, _animationTime);
            // Showing the panel scrolls back to the top of the text.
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
            // In ScrollRect normalized coordinates, x 0 is the left edge and y 1 is the top edge.
            scrollRect.normalizedPosition = new Vector2(0f, 1f);
        }

        public override void SetSize(GameObject _targetRootObject)
        {
        }

        public override void DownloadFile()
        {
        }

        /// <summary>
        /// Runs on placeholder asset updates and refreshes the texts only when at least one content
        /// URL changed.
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
