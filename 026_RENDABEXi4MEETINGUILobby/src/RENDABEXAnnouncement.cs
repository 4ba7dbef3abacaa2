/*
 * Shows a time-limited announcement in the lobby. On start, and again whenever the localization
 * language changes, it hides the announcement area and downloads a JSON document into
 * AnnouncementJson. If the current time lies between its begin and end, it fills in the German or
 * English message and shows the area. A non-200 response leaves the area hidden, and exceptions
 * while reading are only logged.
 */
using Lean.Localization;
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace RENDABEX.i4MEETING.UI.Lobby
{
    public class AnnouncementJson
    {
        public DateTime beginn { get; set; }
        public DateTime end { get; set; }
        public string Type { get; set; }
        public string MessageGerman { get; set; }
        public string MessageEnglish { get; set; }
    }

    public class RENDABEXAnnouncement : MonoBehaviour
    {

        private const string URL = "https://announcements.example/announcement/announcement.json";
        [SerializeField]
        private GameObject AnnouncementArea;

        [SerializeField]
        private TMPro.TMP_Text Message;

        private void OnEnable()
        {
            LeanLocalization.OnLocalizationChanged += LeanLocalization_OnLocalizationChanged;
        }

        private void OnDisable()
        {
            LeanLocalization.OnLocalizationChanged -= LeanLocalization_OnLocalizationChanged;
        }

        /// <summary>
        /// Rerunning Start hides the area and fetches again, so the text follows the newly chosen
        /// language.
        /// </summary>
        void LeanLocalization_OnLocalizationChanged()
        {
            Start();
        }

        void Start()
        {
            if (AnnouncementArea != null)
            {
                AnnouncementArea.SetActive(false);
            }
            StartCoroutine(CheckForAnnouncement());
        }


        IEnumerator CheckForAnnouncement()
        {
            UnityWebRequest www = UnityWebRequest.Get(URL);
            UnityWebRequestAsyncOperation operation = www.SendWebRequest();
            // Yields one frame at a time until the request completes.
            while (!operation.isDone)
            {
                yield return null;
            }

            try
            {
                // Any status other than 200 skips the announcement, so the area stays hidden.
                if (www.responseCode == 200)
                {
                    var data = operation.webRequest.downloadHandler.text;

                    AnnouncementJson announcement = JsonConvert.DeserializeObject<AnnouncementJson>(data);
                    // Both bounds are exclusive, so at exactly beginn or end the message is not
                    // shown.
                    if (DateTime.Now > announcement.beginn && DateTime.Now < announcement.end)
                    {
                        Message.text = announcement.MessageEnglish;
                        // The language name is compared in lower case, so "Deutsch" also selects
                        // the German text; every other language gets English.
                        if (LeanLocalization.GetFirstCurrentLanguage().ToLower() == "deutsch")
                        {
                            Message.text = announcement.MessageGerman;
                        }
                        else
                        {
                            Message.text = announcement.MessageEnglish;
                        }
                        AnnouncementArea.SetActive(true);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("Error at read Announcement Text : " + ex.Message);
            }
            yield return null;
        }
    }
}
