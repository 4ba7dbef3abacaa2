using System.Collections.Generic;

namespace CSVConfiguration
{
    /// <summary>
    /// The object-mapping rules of one source (a CSV file, the model's metadata or the built-in
    /// defaults), keyed by their name pattern.
    /// </summary>
    public class CSVObjectMapping : Dictionary<string, CSVObjectMappingEntry>
    {
    }

    /// <summary>
    /// One mapping rule: which parts it finds ("grp" or "obj" with a wildcard pattern), the prefab,
    /// material, texture, colour or component name it uses, the command and its parameters.
    /// </summary>
    public class CSVObjectMappingEntry
    {
        public string Type { get; set; }
        public string Pattern { get; set; }
        public string Prefab { get; set; }
        public string Command { get; set; }
        public List<object> Parameter { get; set; } = new List<object>();
    }
}
