// Stand-in for the TriLib model importer: the metadata an imported model's nodes carry (key and
// value, as the model file gave them) and the component that keeps a node's metadata in order.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TriLib
{
    /// <summary>The kinds of metadata value a model file holds (Assimp's).</summary>
    public enum AssimpMetadataType
    {
        AI_BOOL,
        AI_INT32,
        AI_UINT64,
        AI_FLOAT,
        AI_DOUBLE,
        AI_AISTRING,
        AI_AIVECTOR3D
    }

    [Serializable]
    public class AssimpMetadata
    {
        public AssimpMetadata()
        {
        }

        public AssimpMetadata(string key, object value)
        {
            MetadataKey = key;
            MetadataValue = value;
        }

        public string MetadataKey;
        public object MetadataValue;
    }

    /// <summary>A node's metadata by key, in the order the entries were added.</summary>
    public class AssimpMetadataCollection : MonoBehaviour, IEnumerable<KeyValuePair<string, AssimpMetadata>>
    {
        [SerializeField]
        private List<AssimpMetadata> entries = new List<AssimpMetadata>();

        /// <summary>Adds the entry, or replaces the one with the same key.</summary>
        public void Add(AssimpMetadata metadata)
        {
            int index = entries.FindIndex(e => e.MetadataKey == metadata.MetadataKey);
            if (index >= 0)
                entries[index] = metadata;
            else
                entries.Add(metadata);
        }

        public bool ContainsKey(string key) => entries.Exists(e => e.MetadataKey == key);

        public bool TryGetValue(string key, out AssimpMetadata metadata)
        {
            metadata = entries.Find(e => e.MetadataKey == key);
            return metadata != null;
        }

        public ICollection<string> Keys => entries.ConvertAll(e => e.MetadataKey);

        public ICollection<AssimpMetadata> Values => entries.ToArray();

        public IEnumerator<KeyValuePair<string, AssimpMetadata>> GetEnumerator()
        {
            foreach (AssimpMetadata e in entries.ToArray())
                yield return new KeyValuePair<string, AssimpMetadata>(e.MetadataKey, e);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
