// Stand-in for the meeting service: small JSON helpers (Newtonsoft.Json) shared by the service's
// parts. Property names are looked up without regard to case, so "MeetingId" and "meetingId"
// both read.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MeetingService
{
    public static class Json
    {
        public static JToken Get(JObject o, string name)
        {
            if (o == null)
            {
                return null;
            }
            JToken t = o.GetValue(name, StringComparison.OrdinalIgnoreCase);
            if (t == null || t.Type == JTokenType.Null || t.Type == JTokenType.Undefined)
            {
                return null;
            }
            return t;
        }

        public static bool Has(JObject o, string name)
        {
            return o != null && o.GetValue(name, StringComparison.OrdinalIgnoreCase) != null;
        }

        public static string Str(JObject o, string name, string fallback = null)
        {
            JToken t = Get(o, name);
            return t == null ? fallback : t.ToString();
        }

        public static int Int(JObject o, string name, int fallback = 0)
        {
            JToken t = Get(o, name);
            if (t == null)
            {
                return fallback;
            }
            if (t.Type == JTokenType.Integer || t.Type == JTokenType.Float)
            {
                return (int)t.Value<double>();
            }
            return int.TryParse(t.ToString(), out int v) ? v : fallback;
        }

        public static bool Bool(JObject o, string name, bool fallback = false)
        {
            JToken t = Get(o, name);
            if (t == null)
            {
                return fallback;
            }
            if (t.Type == JTokenType.Boolean)
            {
                return t.Value<bool>();
            }
            return ParseBool(t.ToString(), fallback);
        }

        public static bool ParseBool(string s, bool fallback)
        {
            switch ((s ?? "").Trim().ToLowerInvariant())
            {
                case "1":
                case "true":
                case "yes":
                case "on":
                    return true;
                case "0":
                case "false":
                case "no":
                case "off":
                    return false;
                default:
                    return fallback;
            }
        }

        public static JObject Obj(JObject o, string name)
        {
            return Get(o, name) as JObject;
        }

        public static JArray Arr(JObject o, string name)
        {
            return Get(o, name) as JArray;
        }

        public static List<string> StrList(JObject o, string name)
        {
            var list = new List<string>();
            JToken t = Get(o, name);
            if (t is JArray a)
            {
                foreach (JToken e in a)
                {
                    list.Add(e.ToString());
                }
            }
            else if (t != null)
            {
                list.Add(t.ToString());
            }
            return list;
        }

        /// <summary>Parses an object; null when the text is empty or not a JSON object.</summary>
        public static JObject ParseObject(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                return JToken.Parse(text) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Text(JToken t)
        {
            return t.ToString(Formatting.None);
        }

        public static JObject Message(string message)
        {
            return new JObject { ["message"] = message };
        }
    }
}
