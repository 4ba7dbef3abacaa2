/*
 * Checks three pieces in isolation, each on the fresh engine state of the base class. The first is
 * the log manager's level filter on the file it writes. The second is how the deep link handler
 * stores and announces a link handed in at run time. The third is the error-message lookup, which
 * translates known texts and status codes into the current language.
 */
using System;
using System.IO;
using Lean.Localization;
using RENDABEX.I4.Deeplinking;
using RENDABEX.i4MEETING.Log;
using RENDABEX.i4MEETING.Network.WebError;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GlobalsLogTests : EngineTest
    {
        [Fact]
        public void ServerLogFile_KeepsOnlyLinesAtOrAboveTheLevel()
        {
            var go = new GameObject("LoggingManager");
            var manager = go.AddComponent<RENDABEXLoggingManager>();
            // One frame runs after the component is added, so it has started before InitLog points
            // it at the file.
            EngineLoop.RunFrame();
            string file = Path.Combine(DataRoot, "server.log");
            manager.InitLog(file);
            // With level 2 the test expects plain Log lines to be dropped. Warnings and errors are
            // kept, written with a "Warning - " or "Error - " prefix before the text.
            manager._logLevel = 2;

            Debug.Log("plain message");
            Debug.LogWarning("warning message");
            Debug.LogError("error message");
            UnityEngine.Object.DestroyImmediate(go);

            string text = File.ReadAllText(file);
            Assert.DoesNotContain("plain message", text);
            Assert.Contains("Warning - warning message", text);
            Assert.Contains("Error - error message", text);
        }

        [Fact]
        public void DeepLink_HandedInAtRunTime_IsReadBackAndAnnounced()
        {
            var deeplinkHandler = new GameObject("Deeplink").AddComponent<DeeplinkHandler>();
            int announced = 0;
            Action count = () => announced++;
            DeeplinkHandler.onDeeplink += count;
            try
            {
                deeplinkHandler.Deeplink("i4meeting://join?meetingid=ABC123&username=Anna");
                Assert.Equal(1, announced);
                Assert.Equal("i4meeting://join?meetingid=ABC123&username=Anna", DeeplinkHandler.ReadUriStringFromDeepLink());
                Assert.Equal("?meetingid=ABC123&username=Anna", DeeplinkHandler.ReadUriFromDeepLink().Query);

                // Text that is not a URI still replaces the stored link, after which
                // ReadUriFromDeepLink gives null.
                deeplinkHandler.Deeplink("no link at all");
                Assert.Null(DeeplinkHandler.ReadUriFromDeepLink());
            }
            finally
            {
                // The event is static, so the handler comes off even when an assertion fails, and
                // the counter does not leak into later tests.
                DeeplinkHandler.onDeeplink -= count;
            }
        }

        [Fact]
        public void WebRequestError_IsTranslatedForKnownTextsAndCodes()
        {
            LeanLocalization.AddPhrase("LOBBY/METINGNOTEXIST", "Deutsch", "Das Meeting existiert nicht.");
            LeanLocalization.AddPhrase("FEEDBACK/ERROR/NOTFOUND", "Deutsch", "Nicht gefunden");
            // Translations are added only for this language, so the English fallbacks below can be
            // told apart from the translated results.
            LeanLocalization.CurrentLanguage = "Deutsch";
            try
            {
                Assert.Equal("Das Meeting existiert nicht.", RENDABEXWebRequestErrorManager.GetErrorMessage("Meeting doesn't exist"));
                Assert.Equal("Nicht gefunden", RENDABEXWebRequestErrorManager.GetErrorMessage(404L));
                // A known text without a translation, an unknown text and an unlisted code.
                Assert.Equal("Meeting isn't started", RENDABEXWebRequestErrorManager.GetErrorMessage("Meeting isn't started"));
                Assert.Equal("Timeout on the way", RENDABEXWebRequestErrorManager.GetErrorMessage("Timeout on the way"));
                // An unlisted status code gives an empty string, not the code as text.
                Assert.Equal("", RENDABEXWebRequestErrorManager.GetErrorMessage(418));
            }
            finally
            {
                LeanLocalization.CurrentLanguage = "English";
            }
        }
    }
}
