/*
 * Serializable JSON model for one content item, built by Json.NET through the annotated
 * constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

[Serializable]
public class Content
{
    public string Type { get; set; }

    /// <summary>
    /// Reads and writes Source as the enum member's name instead of its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public Source Source { get; set; }

    public string Url { get; set; }

    public string ItemReference { get; set; }

    public float RepeateAfter { get; set; }

    /// <summary>
    /// Json.NET matches each constructor parameter to a JSON property by name.
    /// </summary>
    [JsonConstructor]
    public Content(string type, Source source, string url, string itemReference, float repeateAfter)
    {
        Type = type;
        this.Source = source;
        Url = url;
        ItemReference = itemReference;
        RepeateAfter = repeateAfter;
    }
}
