/*
 * Loads a semicolon-separated text file into ObjectMapping, keyed by each entry's Pattern. Read
 * pulls the whole file into the public result field and passes it to ReadData only when the text
 * is non-empty. ReadData walks the text line by line. A "table" row sets the current table name,
 * and a "val" row becomes an entry only while that name is "ObjectMapping" and the row has exactly
 * 15 fields.
 */
using System.Linq;
using UnityEngine;
using System.IO;

namespace CSVConfiguration
{
    /// <summary>
    /// Reader CSV file and convert it for ObjectMapping
    /// </summary>
    public class CSVReader : MonoBehaviour
    {
        public CSVObjectMapping ObjectMapping { get; }
        public string result = "";
        
        public CSVReader()
        {
            ObjectMapping = new CSVObjectMapping();
        }

        public void Read(string fname)
        {
            Debug.Log("READ CSV: " + fname);
            
            result = File.ReadAllText(fname);
            Debug.Log("RESULT STREAM READER: " + result.Length);
            if (result.Length > 0)
            {
                ReadData(result);
            }
        }
        public void ReadData(string result)
        {
            Debug.Log("ReadData!");
            string table = "";
            
            using (StringReader reader = new StringReader(result))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string[] values = line.Split(';');
                    if (values.Count() >= 1)
                    {
                        // The first field is trimmed and lower-cased, so "Table" or " VAL " select
                        // the same cases, and any other keyword is ignored.
                        string case_switch = values[0].Trim().ToLower();
                        // A first field that starts with "#" marks a comment line, which is
                        // skipped.
                        if (case_switch.IndexOf("#") != 0)
                        {
                            switch (case_switch)
                            {
                                case "table":
                                    // The table name stays in effect for all later rows until the
                                    // next "table" row; it is not trimmed and is compared exactly
                                    // below.
                                    table = values[1];
                                    break;

                                case "val":
                                    //15 values and table must be "ObjectMapping"
                                    if (values.Count() == 15 && table == "ObjectMapping")
                                    {
                                        // Fields 1 to 4 fill the named properties; fields 5 to 14,
                                        // ten in all, go into Parameter in order.
                                        CSVObjectMappingEntry entry = new CSVObjectMappingEntry()
                                        {
                                            Type = values[1],
                                            Pattern = values[2],
                                            Prefab = values[3],
                                            Command = values[4]
                                        };
                                        //Add all parameters
                                        for (int i = 5; i < 15; i++)
                                        {
                                            entry.Parameter.Add(values[i]);
                                        }

                                        // When two rows share a Pattern, the first one read is
                                        // kept and later ones are dropped without notice.
                                        if (!ObjectMapping.ContainsKey(entry.Pattern))
                                        {
                                            ObjectMapping.Add(entry.Pattern, entry);
                                        }
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
