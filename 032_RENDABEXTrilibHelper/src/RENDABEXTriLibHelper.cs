/*
 * Turns the Assimp metadata component on a TriLib-loaded GameObject into a plain string
 * dictionary. One method copies every entry. The other copies only the keys listed in an
 * "INF_SELECT" entry when that entry exists. Both return an empty dictionary when the object has
 * no such component.
 */
using System.Collections.Generic;
using System.Linq;
using TriLib;
using UnityEngine;

namespace RENDABEX.Trilib.Helper
{
    public static class RENDABEXTriLibHelper
    {
        /// <summary>
        /// Gets the MetaData from GameObject and write it to a dictionary
        /// </summary>
        /// <returns>Dictionary</returns>
        public static Dictionary<string, string> MetaDataAsDictionaryFromGameObject(this GameObject InfoGameObject)
        {
            var myDict = new Dictionary<string, string>();
            if (InfoGameObject.GetComponent<AssimpMetadataCollection>() != null)
            {
                foreach (var v in InfoGameObject.GetComponent<AssimpMetadataCollection>().Values)
                {
                    // Values are stored through ToString, and Add throws if a key repeats.
                    myDict.Add(v.MetadataKey, v.MetadataValue.ToString());
                }
            }
            return myDict;
        }

        public static Dictionary<string, string> MetaDataAsDictionaryFromGameObjectWithInf_Select(GameObject InfoGameObject)
        {
            List<string> myList = new List<string>();
            var myDict = new Dictionary<string, string>();
            AssimpMetadata my_INF_SELECT;
            if (InfoGameObject.GetComponent<AssimpMetadataCollection>() != null)
            {
                if (InfoGameObject.GetComponent<AssimpMetadataCollection>().TryGetValue("INF_SELECT", out my_INF_SELECT))
                {
                    // For example, "A;B" yields ["A","B"]. Matching against keys is exact, and the
                    // INF_SELECT entry itself is copied only if it lists its own key.
                    myList = my_INF_SELECT.MetadataValue.ToString().Split(';').ToList();
                }
                foreach (var v in InfoGameObject.GetComponent<AssimpMetadataCollection>().Values)
                {
                    // With no INF_SELECT entry the list stays empty, so every entry is copied,
                    // just as in the method above.
                    if (myList.Count <= 0)
                    {
                        myDict.Add(v.MetadataKey, v.MetadataValue.ToString());
                    }
                    else
                    {
                        if (myList.Contains(v.MetadataKey))
                        {
                            myDict.Add(v.MetadataKey, v.MetadataValue.ToString());
                        }
                    }
    
                }
            }
            return myDict;
        }
    }

}
