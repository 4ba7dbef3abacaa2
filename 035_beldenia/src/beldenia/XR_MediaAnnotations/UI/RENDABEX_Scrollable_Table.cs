/*
 * Shows annotation content either as plain text in a TextMeshPro label or as a table whose rows
 * are filled from test data or from JSON downloaded over HTTP. SetContent and UpdateContent send
 * each content item through getBody, which picks either the text label or the TableAufbau
 * coroutine according to the item's source. SetContent also reads key:value options that set
 * camera facing, collider triggering, signal removal and head color. After filling the rows, the
 * coroutine hands the TableRows list to the TableBehaviour on the same object and starts it.
 * Trigger callbacks create and destroy an overlay interaction canvas when collider triggering is
 * enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Scrollable_Table : BaseComponent
    {

        [SerializeField]
        private TextMeshProUGUI text;
        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private GameObject interactionCanvas;
        /// <summary>
        /// The live copy of interactionCanvas, kept so that only one exists at a time and so that
        /// the exit trigger can destroy it.
        /// </summary>
        private GameObject _interactionCanvas;

        /// <summary>
        /// Set only by the "collider" option; while it is false, entering the trigger creates no
        /// interaction canvas.
        /// </summary>
        private bool TriggerOnColiderTrigger;


        /// <summary>
        /// Must hold at least one row when a table is built, because extra rows are instantiated
        /// under the parent of the first row.
        /// </summary>
        [SerializeField] private List<TableRow> TableRows;

        [Header("Table Elements"), SerializeField]
        private GameObject tableRowPref;
        [SerializeField]
        private GameObject tableColumnPref;

        public override void SetContent(beldenia.XR_MediaAnnotations.UI.Content[] _contents, string[] _optionalParameters = null)
        {
            getBody(_contents);
            parseOptionalParameters(_optionalParameters);
        }

        public override void UpdateContent(beldenia.XR_MediaAnnotations.UI.Content[] _contents, string[] _optionalParameters = null)
        {
            // Unlike SetContent, this does not read the optional parameters again, so options set
            // earlier stay in effect.
            getBody(_contents);
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {
            base.Toggle();
            // Each time the component is enabled, the scroll view returns to its start.
            if (_enable)
                resetScroll();
        }

        #region contents

        /// <summary>
        /// Sets the body of the Infocomponent with a @ string given by a Information Object.
        /// </summary>
        /// <param name="_text">The deliverded string.</param>
        /// 
        private void setBodyText(string _text)
        {
            text.text = _text;

        }
        private void setBodyListe(string _url, string _text)
        {
            StartCoroutine(TableAufbau(_url, _text));

        }


        private void getBody(Content[] _contents)
        {


            // Items are handled in order, so a later text item overwrites the body set by an
            // earlier one.
            foreach (Content content in _contents)
            {
                switch (content.Source)
                {
                    case Source.Local:
                        setBodyText(content.ItemReference);
                        break;
                    case Source.Internal:
                        setBodyText(content.ItemReference);
                        break;
                    case Source.Server:
                        // Server references have the form "url;headers", where headers is a
                        // colon-separated list such as "name:age"; without a semicolon, the access
                        // to index 1 throws.
                        string[] splittedContent = content.ItemReference.Split(';');
                        setBodyListe(splittedContent[0], splittedContent[1]);
                        break;
                    case Source.Test:
                        // Builds four rows headed aa, bb, cc and dd, each with "test" in its first
                        // cell.
                        setBodyListe("test", "aa:bb:cc:dd");
                        break;
                }
            }
        }

        #endregion
        private void resetScroll()
        {
            // For a ScrollRect, (0,0) is the bottom-left end of the content.
            scrollRect.normalizedPosition = Vector2.zero;

        }

        private void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0)
                return;

            foreach (string parameter in _parameters)
            {
                // Parameters are "key:value", with keys and values compared in lower case; any
                // parts after a second colon are ignored.
                string[] splittedParameter = parameter.Split(':');

                // A parameter without a colon ends parsing, so none of the parameters after it are
                // applied.
                if (splittedParameter.Length == 1)
                    return;

                splittedParameter[1] = splittedParameter[1].ToLower();

                switch (splittedParameter[0].ToLower())
                {
                    case "alwaysfacekamera":
                        // Any value other than "true" switches the option off.
                        if (splittedParameter[1] == "true")
                            AlwaysFaceCamera = true;
                        else
                            AlwaysFaceCamera = false;
                        break;
                    case "collider":
                        if (splittedParameter[1] == "true")
                            TriggerOnColiderTrigger = true;
                        else
                            TriggerOnColiderTrigger = false;
                        break;
                    case "nosignal":
                        if (splittedParameter[1] == "true" && rendabex_Signal != null)
                            Destroy(rendabex_Signal);
                        break;
                    case "bodybackgroundcolor":
                        Color c;
                        // The value is parsed as an HTML color such as "#ff0000" or "red"; an
                        // unparsable value leaves the head color unchanged.
                        if (ColorUtility.TryParseHtmlString(splittedParameter[1], out c))
                            GetComponent<TableBehaviour>().SetHeadColor(c);
                        break;
                }
            }
        }

        #region Triggertests
        private void OnTriggerEnter(Collider other)
        {
            if (_interactionCanvas == null && TriggerOnColiderTrigger)
            {
                // Created only when none exists, so repeated enters while inside the trigger do
                // not stack canvases.
                _interactionCanvas = Instantiate(interactionCanvas);
                _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                // Screen-space overlay with sorting order 100 draws this canvas on top of overlay
                // canvases that have a lower order.
                _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
            }
        }
        private void OnTriggerExit(Collider other)
        {

            if (_interactionCanvas != null)
                Destroy(_interactionCanvas);

        }
        #endregion

        /// <summary>
        /// Fills the table rows named in the text, either with test data or with the JSON downloaded from the url.
        /// If a time other than 0 is given, the table is rebuilt again after that time.
        /// </summary>
        /// <returns>Yields the web request and the wait before the next rebuild.</returns>
        private IEnumerator TableAufbau(string url, string _text, float time = 0)
        {
            if (url == "test")
            {
                string[] splittedText = _text.Split(':');
                // Rows are added until there is one per header name; existing rows are reused and
                // are never removed here.
                while (TableRows.Count < splittedText.Length)
                {
                    TableRows.Add(Instantiate(tableRowPref, TableRows[0].transform.parent).GetComponent<TableRow>());
                }

                int counter = 0;
                foreach (TableRow row in TableRows)
                {
                    row.head.GetComponent<TableColumn>().text.text = splittedText[counter];
                    row.column[0].text.text = url;
                    counter++;
                }

                GetComponent<TableBehaviour>().tableRows = TableRows;
                GetComponent<TableBehaviour>().StartTable();
                yield break;
            }

            else
            {
                // Non-test urls are fetched with a GET request, and the body is read as a JSON
                // array of objects.
                UnityWebRequest www = UnityWebRequest.Get(url);

                yield return www.SendWebRequest();

                // On any status other than 200, the coroutine stops without starting the table.
                if (www.responseCode != 200)
                {
                    Debug.Log("Error: Responecode" + www.responseCode.ToString());
                    www.Dispose();
                    yield break;
                }

                try
                {
                    dynamic tmp = JsonConvert.DeserializeObject(www.downloadHandler.text);

                    string[] splittedText = _text.Split(':');

                    while (TableRows.Count < splittedText.Length)
                    {
                        TableRows.Add(Instantiate(tableRowPref, TableRows[0].transform.parent).GetComponent<TableRow>());
                    }

                    for (int i = 0; i < TableRows.Count; i++)
                    {

                        TableRows[i].head.GetComponent<TableColumn>().text.text = splittedText[i];

                        for (int j = 0; j < tmp.Count; j++)
                        {
                            // Each JSON object is one column, and each row reads the property
                            // named by its lower-cased header, so header "Name" reads
                            // tmp[j]["name"].
                            TableRows[i].column[j].text.text = tmp[j][splittedText[i].ToLower()];

                            // Columns grow one at a time as the loop advances: for three JSON
                            // objects and a row with one column, j=0 fills column 0 and adds a
                            // second, j=1 fills it and adds a third, and j=2 fills the third.
                            if (TableRows[i].column.Count < tmp.Count)
                                TableRows[i].column.Add(Instantiate(tableColumnPref, TableRows[i].column[j].transform.parent).GetComponent<TableColumn>());
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parse and indexing errors are only logged; the rows filled so far are still
                    // handed to the table below.
                    Debug.Log("Error at DeserializeObject : " + e.Message);
                }

                www.Dispose();
                GetComponent<TableBehaviour>().tableRows = TableRows;
                GetComponent<TableBehaviour>().StartTable();
                yield return new WaitForSeconds(time);

                // With a nonzero time, a new coroutine fetches the same url again after that many
                // seconds, repeating indefinitely; with 0, the coroutine ends after one build.
                if (time == 0)
                    yield break;

                StartCoroutine(TableAufbau(url, _text, time));
            }
        }


        public override void DownloadFile()
        {
        }
    }
}
