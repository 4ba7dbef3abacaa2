/*
 * Shows content either as body text or as a table whose row headers come from a colon-separated
 * list and, for server content, whose cells come from a JSON array fetched over HTTP. SetContent
 * and UpdateContent store the content and pass each item through getBody, which picks text or
 * table by its source; SetContent also applies "key:value" options and, when IsVR is true, turns
 * off the parent's MeshCollider. Table building runs as a coroutine that grows TableRows from the
 * row prefab, fills headers and cells, then hands the rows to TableBehaviour and calls StartTable.
 * When enabled by an option, the trigger collider spawns an overlay canvas and removes it on exit.
 */
using UnityEngine;
using RENDABEX.i4MEETING.Interface;
using RENDABEX.i4MEETING.PlatformHelper;
using TMPro;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;

namespace beldenia.XR_MediaAnnotations.UI
{
    public class RENDABEX_Scrollable_Table : BaseComponent
    {
        [SerializeField] TextMeshProUGUI text;
        [SerializeField] ScrollRect scrollRect;
        [SerializeField] GameObject interactionCanvas;
        /// <summary>
        /// Holds the spawned copy of interactionCanvas; while it is non-null OnTriggerEnter creates
        /// no other, so at most one exists at a time.
        /// </summary>
        GameObject _interactionCanvas;
        /// <summary>
        /// Set only by the "collider" option, so trigger entries spawn nothing until that option is
        /// "true".
        /// </summary>
        bool TriggerOnColiderTrigger = false;


        /// <summary>
        /// Needs at least one row from the Inspector, because every new row is parented under
        /// TableRows[0]'s parent.
        /// </summary>
        [SerializeField]
        List<TableRow> TableRows;

        [Header("Table Elements")]
        [SerializeField] GameObject tableRowPref;
        [SerializeField] GameObject tableColumnPref;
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
            this.OptionalParameters = _optionalParameters;

            getBody(contents);
            parseOptionalParameters(OptionalParameters);
            // When IsVR is true, the parent must carry a MeshCollider, since GetComponent returns
            // null without one and the access then throws.
            if (RENDABEXPlatformHelper.IsVR)
            {
                transform.parent.GetComponent<MeshCollider>().enabled = false;
            }

        }

        /// <summary>
        /// Refreshes only the body; the new options are stored but not parsed again.
        /// </summary>
        public override void UpdateContent(Content[] _contents, string[] _optionalParameters = null)
        {
            contents = _contents;
            this.OptionalParameters = _optionalParameters;
            getBody(contents);
        }

        internal override void Toggle(bool _enable, float _animationTime)
        {

            base.Toggle(_enable, _animationTime);
            if (_enable)
            {
                // Scrolling resets only when the component is shown; normalizedPosition zero is
                // the bottom-left of the ScrollRect.
                resetScroll();
            }

        }

        void setBodyText(string _text)
        {
            text.text = _text;
        }

        void setBodyListe(string _url, string _text)
        {
            StartCoroutine(TableAufbau(_url,_text,0));
        }

        /// <summary>
        /// Each item either overwrites the text or starts its own table coroutine, so with several
        /// text items the last one wins.
        /// </summary>
        void getBody(Content[] _contents)
        {
            foreach (Content content in _contents)
            {
                switch (content.Source)
                {
                    case Source.Internal:
                        setBodyText(content.ItemReference);
                        break;
                    case Source.Local:
                        setBodyText(content.ItemReference);
                        break;
                    case Source.Server:
                        // Server ItemReference is "url;headers", e.g. "someUrl;Name:Age" gives the
                        // url "someUrl" and headers "Name:Age"; p[1] is required.
                        string[] p = content.ItemReference.Split(';');
                        setBodyListe(p[0],p[1]);
                        break;
                    case Source.Test:
                        setBodyListe("test", "aa:bb:cc:dd");
                        break;
                }
            }
        }

        void resetScroll()
        {
            scrollRect.normalizedPosition = Vector2.zero;
        }

        void parseOptionalParameters(string[] _parameters)
        {
            if (_parameters == null || _parameters.Length == 0) { return; }

            foreach (string parameter in _parameters)
            {
                string[] splitParameter = parameter.Split(':');
                // A parameter without ':' ends parsing of every parameter after it, not just this
                // one.
                if (splitParameter.Length == 1) { return; }
                // Only the value is lowercased, so "TRUE" matches "true", and "#FF0000" becomes
                // "#ff0000", which TryParseHtmlString still accepts.
                splitParameter[1] = splitParameter[1].ToLower();
                switch (splitParameter[0].ToLower())
                {
                    case "bodybackgroundcolor":
                        if (!ColorUtility.TryParseHtmlString(splitParameter[1], out Color _tmpColor))
                        {
                            // An unparsable color skips to the next parameter and leaves the head
                            // color unchanged.
                            continue;
                        }
                        GetComponent<TableBehaviour>().SetHeadColor(_tmpColor);
                        break;
                    case "alwaysfacecamera":
                    case "alwaysfacekamera":
                        if (splitParameter[1] == "true")
                            AlwaysFaceCamera = true;
                        else
                            AlwaysFaceCamera = false;
                        break;
                    case "collider":
                        if (splitParameter[1] == "true")
                            TriggerOnColiderTrigger = true;
                        else
                            TriggerOnColiderTrigger = false;
                        break;
                    // Only the value "true" destroys rendabex_Signal; any other value leaves it in
                    // place.
                    case "nosignal":
                        if (splitParameter[1] == "true")
                            if (rendabex_Signal != null)
                                Destroy(rendabex_Signal);
                        break;
                }
            }
        }


        void OnTriggerEnter(Collider other)
        {
            // Wird getriggert wenn der mit diesem Object verbundene Collider mit anderen Playern überlappt,
            // dann erscheint ein UI, das beim Verlassen wieder verschwindet
            if (_interactionCanvas == null && TriggerOnColiderTrigger)
            {
                _interactionCanvas = Instantiate(interactionCanvas);
                _interactionCanvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _interactionCanvas.GetComponent<Canvas>().sortingOrder = 100;
            }


        }

        /// <summary>
        /// Leaving with any collider removes the canvas, whatever the "collider" option says.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (_interactionCanvas != null)
            {
                Destroy(_interactionCanvas);
            }
        }
        /// <summary>
        /// time is the delay before refetching; 0 means a single pass. Test trace: "aa:bb:cc:dd"
        /// gives 4 names, so a list holding 1 row gains 3, and each row gets one name as its header
        /// and "test" in its first cell.
        /// </summary>
        IEnumerator TableAufbau(string url, string _text, float time)
        {

            if (url == "test")
            {
                string[] ps = _text.Split(':');
                while (TableRows.Count < ps.Length)
                {
                    TableRows.Add(Instantiate(tableRowPref, TableRows[0].transform.parent).GetComponent<TableRow>());
                }
                int n = 0;
                // ps must have at least as many entries as TableRows holds, because ps[n] is read
                // for every row.
                foreach (TableRow _row in TableRows)
                {
                    _row.head.GetComponent<TableColumn>().text.text = ps[n];
                    _row.column[0].text.text = url;
                    n++;
                }
                GetComponent<TableBehaviour>().tableRows = TableRows;
                GetComponent<TableBehaviour>().StartTable();
                yield break;
            }
            UnityWebRequest www = UnityWebRequest.Get(url);

            yield return www.SendWebRequest();
            // Any status other than 200 ends the coroutine, so the table is not started and no
            // refresh is scheduled.
            if (www.responseCode != 200)
            {
                Debug.Log("Error: Responecode" + www.responseCode.ToString());
                www.Dispose();
                yield break;
            }

            try
            {
                // Expects an array of objects keyed by lowercase header names, shown transposed:
                // headers "Name:Age" with [{"name":"A","age":1},{"name":"B","age":2}] give row
                // Name: A, B and row Age: 1, 2.
                dynamic deserializedObject = JsonConvert.DeserializeObject(www.downloadHandler.text);
                string[] ps = _text.Split(':');
                while (TableRows.Count < ps.Length)
                {
                    TableRows.Add(Instantiate(tableRowPref, TableRows[0].transform.parent).GetComponent<TableRow>());
                }
                for (int p = 0; p < TableRows.Count; p++)
                {
                    TableRows[p].head.GetComponent<TableColumn>().text.text = ps[p];
                    for (int i = 0; i < deserializedObject.Count; i++)
                    {
                        TableRows[p].column[i].text.text = deserializedObject[i][ps[p].ToLower()];
                        // A column is added after cell i is written, so each row needs one column
                        // to start. With 1 column and 3 objects: i=0 writes column 0 and adds
                        // column 1, i=1 adds column 2, i=2 adds none.
                        if (TableRows[p].column.Count < deserializedObject.Count)
                        {
                            TableRows[p].column.Add(Instantiate(tableColumnPref, TableRows[p].column[i].transform.parent).GetComponent<TableColumn>());
                        }
                    }
                }
            }
            catch (System.Exception E)
            {
                // Rows filled before the failure are still handed to TableBehaviour below.
                Debug.Log("Error at DeserializeObject : " + E.Message);
            }
           
            

            www.Dispose();
            GetComponent<TableBehaviour>().tableRows = TableRows;
            GetComponent<TableBehaviour>().StartTable();
            // With a nonzero time, a fresh coroutine refetches after the wait, repeating with the
            // same delay.
            yield return new WaitForSeconds(time);
            if (time == 0)
                yield break;
            StartCoroutine(TableAufbau(url, _text, time));


        }
        #region InfoBox_NotImplemented
        /// <summary>
        /// Empty overrides: downloading and placeholder updates do nothing here.
        /// </summary>
        public override void DownloadFile()
        {
        }

        public override void UpdatePlaceHolders()
        {
        }


        #endregion InfoBox_NotImplemented

    }
}
