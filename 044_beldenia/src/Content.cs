/*
 * Holds one content entry for Newtonsoft JSON, writing the Source enum by name rather than number.
 * The constructor is the one used for deserialization, and OrginalURL falls back to Url when no
 * original address is given.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[Serializable]
public class Content
{
    public string Type { get; set; }

    [JsonConverter(typeof(StringEnumConverter))]
    public Source Source { get; set; }

    public string Url { get; set; }

    public string ItemReference { get; set; }

    public float RepeateAfter { get; set; }
    public string OrginalURL { get; set; }

    [JsonConstructor]
    public Content(string type, Source source, string url, string itemReference, float repeateAfter,string orignalURL=null)
    {
        Type = type;
        Source = source;
        Url = url;
        ItemReference = itemReference;
        RepeateAfter = repeateAfter;
        if (orignalURL==null)
            OrginalURL = url;
        else
            OrginalURL = orignalURL;
    }
}
