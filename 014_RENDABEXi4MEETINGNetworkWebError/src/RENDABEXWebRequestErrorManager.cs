/*
 * Turns web request failures into localized user-facing text through two tables of Lean
 * Localization keys: one keyed by lowercased error messages, one by HTTP status codes. The string
 * overload falls back to the raw message when no key matches, while the numeric overloads return
 * an empty string. The long overload narrows to int and defers to the int overload.
 */
namespace RENDABEX.i4MEETING.Network.WebError
{
    using Lean.Localization;
    using System.Collections.Generic;

    public static class RENDABEXWebRequestErrorManager
    {
        /// <summary>
        /// Keys must stay lowercase because lookups lowercase the incoming message first, so an
        /// entry with capitals would never match.
        /// </summary>
        private static Dictionary<string, string> WebRequestErrorDict = new Dictionary<string, string>()
        {
            {"meeting doesn't exist","LOBBY/METINGNOTEXIST"},
            {"meeting isn't started","LOBBY/MEETINGNOTSTARTED"},
            {"cannot resolve destination host","LOBBY/CANNOTRESOLVEHOST"},
            {"cannot connect to destination host", "LOBBY/CANNOTCONECTHOST"},
        };

        /// <summary>
        /// Only the listed 4xx and 5xx codes map to keys, so any other code, such as 200 or 418,
        /// yields an empty message.
        /// </summary>
        private static Dictionary<int, string> HttpResponseCodeDict = new Dictionary<int, string>()
        {
            {400, "FEEDBACK/ERROR/BADREQUEST"},
            {401, "FEEDBACK/ERROR/UNAUTHORIZED"},
            {403, "FEEDBACK/ERROR/FORBIDDEN"},
            {404, "FEEDBACK/ERROR/NOTFOUND"},
            {405, "FEEDBACK/ERROR/METHODNOTALLOWED"},
            {406, "FEEDBACK/ERROR/NOTACCEPTABLE"},
            {407, "FEEDBACK/ERROR/PROXYAUTHENTICATIONREQUIRED"},
            {408, "FEEDBACK/ERROR/REQUESTTIMEOUT"},
            {409, "FEEDBACK/ERROR/CONFLICT"},
            {410, "FEEDBACK/ERROR/GONE"},
            {411, "FEEDBACK/ERROR/LENGTHREQUIRED"},
            {412, "FEEDBACK/ERROR/PRECONDITIONFAILED"},
            {413, "FEEDBACK/ERROR/REQUESTENTITYTOOLARGE"},
            {414, "FEEDBACK/ERROR/REQUESTURITOOLONG"},
            {415, "FEEDBACK/ERROR/UNSUPPORTEDMEDIATYPE"},
            {416, "FEEDBACK/ERROR/REQUESTEDRANGENOTSATISFIABLE"},
            {417, "FEEDBACK/ERROR/EXPECTATIONFAILED"},
            {500, "FEEDBACK/ERROR/INTERNALSERVERERROR"},
            {501, "FEEDBACK/ERROR/NOTIMPLEMENTED"},
            {502, "FEEDBACK/ERROR/BADGATEWAY"},
            {503, "FEEDBACK/ERROR/SERVICEUNAVAILABLE"},
            {504, "FEEDBACK/ERROR/GATEWAYTIMEOUT"},
            {505, "FEEDBACK/ERROR/HTTPVERSIONNOTSUPPORTED"},
        };


        public static string GetErrorMessage(string error)
        {
            string key = "";
            string ret = error;

            // Lowercasing lets "Cannot resolve destination host" match its entry; a null error
            // throws here, so callers must pass text.
            if(WebRequestErrorDict.TryGetValue(error.ToLower(),out key))
            {
                // The message in its original casing is passed as the fallback text for this key.
                ret = LeanLocalization.GetTranslationText(key, error, true);
            }
            

            return ret;
        }   

        public static string GetErrorMessage(int responseCode)
        {
            string key = "";
            string ret = "";

            if (HttpResponseCodeDict.TryGetValue(responseCode, out key))
            {
                // The fallback is empty, so an unmatched translation still yields no text.
                ret = LeanLocalization.GetTranslationText(key, "", true);
            }

            return ret;
        }

        /// <summary>
        /// long 轉 Int
        /// </summary>
        public static string GetErrorMessage(long responseCode)
        {
            // The unchecked cast keeps the low 32 bits; every mapped code fits in an int, so those
            // codes pass through unchanged.
            return GetErrorMessage((int)responseCode);
        }
    }
}
