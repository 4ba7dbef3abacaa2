/*
 * Builds the JSON for an abuse report and returns an empty string if building or serializing it
 * throws.
 */
using System;
using UnityEngine;
using VPC_Service_API;
using VPC_Service_API.Model;

namespace RENDABEX.i4MEETING.Network.Manager {

    public static class RENDABEXServiceAPIHelper {

        public static string AbuseReportAsJson(string Sender, string MeetingID, string Message, string ScreenshotBase64) {
            var Json = "";
            try {
                // The first and last constructor arguments are passed as 0.
                var report = new AbuseReport(0, Sender, MeetingID, Message, ScreenshotBase64, 0);
                Json = report.ToJson();
            }
            catch (Exception e) {
                Debug.LogError(e.Message);
            }

            return Json;
        }
    }
}
