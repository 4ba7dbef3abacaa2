/*
 * Walks every active transform under an imported model, including the root, and turns the
 * importer's metadata on each one into a dictionary of string lists. Recognised keys are
 * normalised to fixed names such as VF_MATERIAL, VF_BEZIER or VF_PARAM, and the dictionary is
 * passed to MetaData.MetaDataMapping.Mapping with the root's name and the keep flag. Values of
 * keys containing VFOBJMAP are also collected on their own, parsed into a CSVObjectMapping and
 * handed to an ObjectMapping component. The numbered parameter and bezier keys are read by helpers
 * that use the collection and key set the main loop stores in fields, so those helpers only give
 * correct results while that loop is on the same transform.
 */
using System.Collections.Generic;
using System.Linq;
using TriLib;
using System.Globalization;
using System;
using CSVConfiguration;
using System.IO;

using UnityEngine;
using MetaData;
using ObjMapping;

public class ReadMetaData : MonoBehaviour
{

    /// <summary>
    /// Set for each transform before its keys are read; GetParamList and GetBezierList look up the
    /// numbered VFPnnn and VFBnnn keys here rather than receiving the collection as an argument.
    /// </summary>
    AssimpMetadataCollection metaDataCollection;
    /// <summary>
    /// Key set of the current transform's collection, used both to drive the main loop and for the
    /// Contains checks in the numbered-key helpers.
    /// </summary>
    ICollection<string> metaDataKeys;

    /// <summary>
    /// Replaced with a new dictionary for every transform, so each object is mapped using only its
    /// own keys and never inherits entries from a sibling.
    /// </summary>
    private Dictionary<string, List<string>> metaDataDict;
    /// <summary>
    /// Holds the raw VFOBJMAP rules of the current transform, keyed by the upper-cased metadata
    /// key, so several rules such as VFOBJMAP01 and VFOBJMAP02 can sit side by side.
    /// </summary>
    private Dictionary<string, List<string>> objMappingDict;

    /// <summary>
    /// Root object name, identical for every transform in one call and passed to each Mapping call.
    /// </summary>
    private string metaParentName;

    /// <summary>
    /// fileFBX is used only to resolve relative bezier file names, and bKeep is passed to Mapping
    /// untouched. Keys are handled in the order the collection yields them, which matters because
    /// some branches overwrite an existing entry through the indexer, some add only when absent,
    /// and others use Add, which throws if two alias spellings of one key, such as "VF SPEED" and
    /// "VF_SPEED", appear on the same object.
    /// </summary>
    public void GetObjectMetadata(GameObject loadedFBX, string fileFBX, bool bKeep)
    {

        metaParentName = loadedFBX.name;

        List<Transform> transformList = new List<Transform>();
        // includeInactive is false, so inactive objects and everything beneath them are skipped.
        loadedFBX.GetComponentsInChildren(false, transformList);

        foreach (Transform tr in transformList)
        {

            // Setup MetaData Dictionary
            metaDataDict = new Dictionary<string, List<string>>();

            // Setup ObjMapping Dictionary
            objMappingDict = new Dictionary<string, List<string>>();

            // Start empty and are replaced only when a VFP000 or VFB000 key is found.
            List<string> strParamList = new List<string>();
            List<string> strBezierList = new List<string>();

            // Check for metaData Collection
            metaDataCollection = tr.gameObject.GetComponent<AssimpMetadataCollection>();

            // Transforms without an importer metadata component get no Mapping call at all.
            if (metaDataCollection != null)
            {

                metaDataKeys = metaDataCollection.Keys;

                // An empty collection is treated like a missing one: nothing is mapped for this
                // transform.
                if (metaDataKeys.Count > 0)
                {

                    foreach (string metaKey in metaDataKeys)
                    {

                        // VFBehavior
                        if (metaKey.ToUpper().Contains("VFOBJMAP"))
                        {
                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string objMap = assimpMetaData.MetadataValue.ToString();
                                // Empty rule strings are ignored and never reach the object
                                // mapping.
                                if (objMap != null && objMap != "")
                                {
                                    List<string> tmp = new List<string> { };
                                    tmp.Add(objMap);

                                    // The whole rule string is kept, and ObjMappingFromMetaData
                                    // splits it again later.
                                    objMappingDict.Add(metaKey.ToUpper(), tmp);


                                    if (objMap.ToLower().Contains("vf_behavior") && objMap.Split(';').Length > 4)
                                    {
                                        // Expected layout is TYPE;PATTERN;PREFAB;COMMAND;PARAM, so
                                        // index 4 is the first parameter. A rule without a
                                        // parameter sets no behaviour here.
                                        tmp = objMap.Split(';').ToList(); 
                                        //VF_BEHAVIOR;DEFAULT;Cube.*;BEHAVIOR;VF_BULLETSCALE,(0.5,0.5,0.5)
                                        List<string> strBeh = new List<string>() {tmp[4]}; // VF_BULLETSCALE,(0.5,0.5,0.5)

                                        // When several VFOBJMAP behaviour rules exist, the one
                                        // read last wins, and a direct VF_BEHAVIOR key read later
                                        // replaces it as well.
                                        if (!metaDataDict.ContainsKey("VF_BEHAVIOR"))
                                        {
                                            metaDataDict.Add("VF_BEHAVIOR", strBeh);
                                        }
                                        else
                                        {
                                            metaDataDict["VF_BEHAVIOR"] = strBeh;
                                        }

                                    }
                                }
                            }
                        }

                        else if (metaKey.ToUpper() == "ANAME")
                        {
                            // ANAME writes through the indexer, so it overrides a value from
                            // ASBSYS whatever the key order, while ASBSYS only fills gaps; a
                            // direct VF MATERIAL or VF PREFAB key read afterwards still replaces
                            // it.
                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string aname = assimpMetaData.MetadataValue.ToString();
                                // Only the segment after a "VFM", "VFMAT", "VFP", "VFPRE", "VFT" or
                                // "VFTEX" '#'-segment is returned, e.g. "VFM#steel" gives "steel";
                                // without such a segment the result is null and the entry is ignored.
                                string name = ReturnMappingString(aname);
                                if (name != null && name != "")
                                {
                                    Debug.Log("  ANAME, " + name);

                                    // The tag is looked for anywhere in the value and material is
                                    // tested before texture and prefab, so a value carrying
                                    // several tags is stored under VF_MATERIAL. Names here are
                                    // lower-cased, whereas the direct VF MATERIAL key stores upper
                                    // case.
                                    if (aname.Contains("VFM#") || aname.Contains("VFMAT#"))
                                    {
                                        List<string> tmp = new List<string> { };
                                        tmp.Add(name.ToLower());

                                        if (metaDataDict.ContainsKey("VF_MATERIAL"))
                                        {
                                            metaDataDict["VF_MATERIAL"] = tmp;
                                        }
                                        else
                                        {
                                            metaDataDict.Add("VF_MATERIAL", tmp);
                                        }

                                        Debug.Log("  ANAME -> FOUND MATERIAL! " + name.ToLower());
                                    }

                                    else if (aname.Contains("VFT#") || aname.Contains("VFTEX#"))
                                    {
                                        List<string> tmp = new List<string> { };
                                        tmp.Add(name.ToLower());

                                        if (metaDataDict.ContainsKey("VF_TEXTURE"))
                                        {
                                            metaDataDict["VF_TEXTURE"] = tmp;
                                        }
                                        else
                                        {
                                            metaDataDict.Add("VF_TEXTURE", tmp);
                                        }

                                        Debug.Log("  ANAME -> FOUND TEXTURE! " + name.ToLower());
                                    }
                                    else if (aname.Contains("VFP#") || aname.Contains("VFPRE#"))
                                    {
                                        List<string> tmp = new List<string> { };
                                        tmp.Add(name.ToLower());

                                        if (metaDataDict.ContainsKey("VF_PREFAB"))
                                        {
                                            metaDataDict["VF_PREFAB"] = tmp;
                                        }
                                        else
                                        {
                                            metaDataDict.Add("VF_PREFAB", tmp);
                                        }

                                        Debug.Log("  ANAME -> FOUND PREFAB! " + name.ToLower());
                                    }
                                }
                            }
                        }

                        else if (metaKey.ToUpper() == "ASBSYS")
                        {
                            // Each tag is stored only if no entry exists yet, so it acts as a
                            // fallback to ANAME.
                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string aname = assimpMetaData.MetadataValue.ToString();
                                string name = ReturnMappingString(aname);
                                if (name != null && name != "")
                                {
                                    Debug.Log("  ASBSYS, " + name);

                                    if (aname.Contains("VFM#") || aname.Contains("VFMAT#"))
                                    {
                                        List<string> tmp = new List<string> { };
                                        tmp.Add(name.ToLower());

                                        // An earlier ANAME or direct VF_MATERIAL entry is left as
                                        // it is.
                                        if (!metaDataDict.ContainsKey("VF_MATERIAL"))
                                        {
                                            metaDataDict.Add("VF_MATERIAL", tmp);
                                        }

                                        Debug.Log("  ASBSYS -> FOUND MATERIAL! " + name.ToLower());
                                    }

                                    else if (aname.Contains("VFT#") || aname.Contains("VFTEX#"))
                                    {
                                        List<string> tmp = new List<string> { };
                                        tmp.Add(name.ToLower());

                                        if (!metaDataDict.ContainsKey("VF_TEXTURE"))
                                        {
                                            metaDataDict.Add("VF_TEXTURE", tmp);
                                        }

                                        Debug.Log("  ASBSYS -> FOUND TEXTURE! " + name.ToLower());
                                    }
                                    else if (aname.Contains("VFP#") || aname.Contains("VFPRE#"))
                                    {
                                        List<string> tmp = new List<string> { };
                                        tmp.Add(name.ToLower());

                                        if (!metaDataDict.ContainsKey("VF_PREFAB"))
                                        {
                                            metaDataDict.Add("VF_PREFAB", tmp);
                                        }

                                        Debug.Log("  ASBSYS -> FOUND PREFAB! " + name.ToLower());
                                    }
                                }
                            }
                        }

                        else if (metaKey.ToUpper() == "VF BEZIER" || metaKey.ToUpper() == "VF_BEZIER" || metaKey.ToUpper() == "VF-BEZIER")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string bezier = assimpMetaData.MetadataValue.ToString();
                                // "UNSET" in any letter case and the empty string both mean no
                                // curve.
                                if (bezier.ToUpper() != "UNSET" && bezier != "")
                                {
                                    List<string> tmpList = new List<string> { };
                                    List<string> tmpListName = new List<string> { };

                                    // The "bMeta" prefix is case-sensitive. After it, one
                                    // separator character is skipped, so "bMeta_Curve1" stores
                                    // VF_BEZIER "bMeta" and VF_BEZIERNAME "Curve1".
                                    if (bezier.Length > 4 && bezier.Substring(0, 5) == "bMeta")
                                    {
                                        tmpList.Add("bMeta");
                                        metaDataDict.Add("VF_BEZIER", tmpList);

                                        tmpListName.Add(bezier.Substring(6));
                                        metaDataDict.Add("VF_BEZIERNAME", tmpListName);
                                    } else
                                    {

                                        // A plain file name is resolved against the model's
                                        // folder, e.g. fileFBX "C:/models/a.fbx" with "path1.txt"
                                        // gives "C:/models/path1.txt"; if the value is already
                                        // rooted, Path.Combine returns it unchanged.
                                        string dir = Path.GetDirectoryName(fileFBX);
                                        string file = Path.Combine(dir, bezier);

                                        tmpList.Add(Path.Combine(file));
                                        metaDataDict.Add("VF_BEZIER", tmpList);
                                        // Both keys share the same list instance, so the name
                                        // entry is the full path.
                                        metaDataDict.Add("VF_BEZIERNAME", tmpList);
                                    }

                                    Debug.Log(string.Format("  FOUND VF_BEZIER! {0}", tmpList));
                                }
                            }
                        }

                        else if (metaKey.ToUpper() == "VF VISIBLE" || metaKey.ToUpper() == "VF_VISIBLE" || metaKey.ToUpper() == "VF-VISIBLE")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                // Stored upper-cased, e.g. "true" becomes "TRUE"; it is not parsed
                                // to a bool here.
                                string bzBool = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(bzBool.ToUpper());

                                metaDataDict.Add("VF_VISIBLE", tmpList);
                                Debug.Log("  FOUND VF_VISIBLE! " + bzBool.ToUpper());
                            }
                        }

                        else if (metaKey.ToUpper() == "VF ROTATE" || metaKey.ToUpper() == "VF_ROTATE" || metaKey.ToUpper() == "VF-ROTATE")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                // Kept as the raw string; any numeric parsing happens in the
                                // mapping code.
                                string bzInt = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(bzInt);

                                metaDataDict.Add("VF_ROTATE", tmpList);
                                Debug.Log("  FOUND VF_ROTATE! " + bzInt);
                            }
                        }

                        else if (metaKey.ToUpper() == "VF PREFAB" || metaKey.ToUpper() == "VF_PREFAB" || metaKey.ToUpper() == "VF-PREFAB")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string prefabString = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };

                                tmpList.Add(prefabString.ToUpper());
                                // Overwrites any prefab taken from ANAME or ASBSYS when this key
                                // comes later, and stores it upper-cased.
                                metaDataDict["VF_PREFAB"] = tmpList;
                                Debug.Log("  FOUND VF_PREFAB! " + prefabString.ToUpper());
                            }
                        }

                        else if (metaKey.ToUpper() == "VF BEHAVIOR" || metaKey.ToUpper() == "VF_BEHAVIOR" || metaKey.ToUpper() == "VF-BEHAVIOR")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string behaviorString = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(behaviorString.ToUpper());

                                // The whole value is stored, upper-cased, unlike the VFOBJMAP
                                // path, which keeps only the fifth segment.
                                metaDataDict["VF_BEHAVIOR"] = tmpList;
                                Debug.Log("  FOUND VF_BEHAVIOR! " + behaviorString.ToUpper());
                            }
                        }

                        else if (metaKey.ToUpper() == "VF SPEED" || metaKey.ToUpper() == "VF_SPEED" || metaKey.ToUpper() == "VF-SPEED")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                // Speed is kept with its original casing, while repeat and
                                // interval are upper-cased.
                                string speedString = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(speedString);

                                metaDataDict.Add("VF_SPEED", tmpList);
                                Debug.Log("  FOUND VF_SPEED! " + speedString);
                            }
                        }

                        else if (metaKey.ToUpper() == "VF REPEAT" || metaKey.ToUpper() == "VF_REPEAT" || metaKey.ToUpper() == "VF-REPEAT")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string repeatString = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(repeatString.ToUpper());

                                metaDataDict.Add("VF_REPEAT", tmpList);
                                Debug.Log("  FOUND VF_REPEAT! " + repeatString.ToUpper());
                            }
                        }

                        else if (metaKey.ToUpper() == "VF INTERVAL" || metaKey.ToUpper() == "VF_INTERVAL" || metaKey.ToUpper() == "VF-INTERVAL")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string intervalString = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(intervalString.ToUpper());

                                metaDataDict.Add("VF_INTERVAL", tmpList);
                                Debug.Log("  FOUND VF_INTERVAL! " + intervalString.ToUpper());
                            }
                        }

                        else if (metaKey.ToUpper() == "VF MATERIAL" || metaKey.ToUpper() == "VF_MATERIAL" || metaKey.ToUpper() == "VF-MATERIAL")
                        {

                            if (metaDataCollection.TryGetValue(metaKey, out AssimpMetadata assimpMetaData))
                            {
                                string materialString = assimpMetaData.MetadataValue.ToString();
                                List<string> tmpList = new List<string> { };
                                tmpList.Add(materialString.ToUpper());

                                metaDataDict["VF_MATERIAL"] = tmpList;
                                Debug.Log("  FOUND VF_MATERIAL! " + materialString.ToUpper());
                            }
                        }

                        else if (metaKey.ToUpper() == "VFP000")
                        {
                            // VFP000 holds only the count of numbered parameter keys; the values
                            // themselves are in VFP001, VFP002 and so on.
                            if (metaDataCollection.TryGetValue("VFP000", out AssimpMetadata paramMetaData))
                            {
                                strParamList = GetParamList(paramMetaData);
                                metaDataDict.Add("VF_PARAM", strParamList);
                                Debug.Log("  FOUND VF_PARAMLIST! " + strParamList.ToString());
                            }
                        }

                        else if (metaKey.ToUpper() == "VFB000")
                        {
                            // VFB000 likewise holds the count of numbered bezier keys VFB001
                            // onward.
                            if (metaDataCollection.TryGetValue("VFB000", out AssimpMetadata bezierMetaData))
                            {
                                strBezierList = GetBezierList(bezierMetaData);
                                metaDataDict.Add("VF_BEZIERLIST", strBezierList);
                                Debug.Log("  FOUND VF_BEZIERLIST! " + strBezierList.ToString());
                            }
                        }


                    }

                    // apply data to object
                    MetaData.MetaDataMapping.Mapping(metaParentName, tr.gameObject, metaDataDict, bKeep);

                    // Object mapping runs after Mapping and only when the transform has at least
                    // one VFOBJMAP rule.
                    if (objMappingDict.Count > 0)
                    {
                        ObjMappingFromMetaData(objMappingDict, tr.gameObject);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Defining Object Mapping Config from MetaData to use existing ObjMapping from Vivisection
    /// </summary>
    private CSVConfiguration.CSVObjectMapping csvObjectMapping { get; set; }

    /// <summary>
    /// Builds a fresh configuration for each call, replacing the property, so rules never leak
    /// between transforms. The loadedFBX argument is the current child object, not the model root.
    /// </summary>
    private void ObjMappingFromMetaData(Dictionary<string, List<string>> objMappingDict, GameObject loadedFBX)
    {

        csvObjectMapping = new CSVConfiguration.CSVObjectMapping();

        foreach (KeyValuePair<string, List<string>> d in objMappingDict)
        {

            foreach (var value in d.Value)
            {
                string[] tmpListIn = value.Split(';');

                // Rules with fewer than four segments are skipped. Example:
                // "VF_BEHAVIOR;DEFAULT;Cube.*;BEHAVIOR;VF_BULLETSCALE,(0.5,0.5,0.5)" gives Type
                // "VF_BEHAVIOR", Pattern "DEFAULT", Prefab "Cube.*", Command "BEHAVIOR" and one
                // parameter.
                if (tmpListIn.Length >= 4)
                {
                    CSVConfiguration.CSVObjectMappingEntry objectMapping = new CSVConfiguration.CSVObjectMappingEntry()
                    {
                        Type = tmpListIn[0],
                        Pattern = tmpListIn[1],
                        Prefab = tmpListIn[2],
                        Command = tmpListIn[3],
                    };

                    // Every segment from the fifth on becomes a separate parameter; commas inside
                    // a segment stay intact.
                    for (int i = 4; i < tmpListIn.Length; i++)
                    {
                        objectMapping.Parameter.Add(tmpListIn[i]);
                    }

                    // Entries are keyed by Pattern, so for a repeated pattern the first rule read
                    // is kept and later ones are dropped.
                    if (!csvObjectMapping.ContainsKey(objectMapping.Pattern))
                    {
                        csvObjectMapping.Add(objectMapping.Pattern, objectMapping);
                    }
                }
            }
        }

        // The component is added to the object holding this script, not to the mapped object, so
        // each transform with rules adds another ObjectMapping here.
        ObjectMapping objMap = gameObject.AddComponent<ObjectMapping>();
        objMap.MapObjects(loadedFBX, csvObjectMapping);

    }

    /// <summary>
    /// Reads the count from VFP000 and concatenates the values of VFP001 to VFPnnn in order with no
    /// separator, then splits on ';' and drops empty pieces. Example: count 2, VFP001 "a;b", VFP002
    /// "c;" gives "a;bc;" and the list [a, bc], so each stored chunk must end with ';' to stay
    /// separate.
    /// </summary>
    private List<string> GetParamList (AssimpMetadata assimpParam)
    {

        List<string> strParamList = new List<string>();

        int intParam;

        // An unparsable count yields an empty list, which is still added under VF_PARAM.
        if (int.TryParse(assimpParam.MetadataValue.ToString(), NumberStyles.Any,
            CultureInfo.InvariantCulture, out intParam))
        {

            string strTmp = "";

            // Keys are zero-padded to three digits, e.g. 7 gives "VFP007"; a missing key is
            // skipped without ending the loop.
            for (int i = 1; i <= intParam; i++)
            {

                string strTmpKey = "VFP" + i.ToString("000");

                if (metaDataKeys.Contains(strTmpKey))
                {
                    if (metaDataCollection.TryGetValue(strTmpKey, out AssimpMetadata paramString))
                    {
                        strTmp += paramString.MetadataValue.ToString();
                    }
                }
            }

            if (strTmp.Contains(";"))
            {
                foreach (string s in strTmp.Split(';'))
                {
                    if (s != "")
                    {
                        strParamList.Add(s);
                    }
                }
            }
            else
            {
                // Without any ';' the whole string becomes one entry, which is a single empty
                // string when the count is zero or no numbered key exists.
                strParamList.Add(strTmp);
            }
        }

        return strParamList;
    }

    /// <summary>
    /// Reads the count from VFB000 and visits VFB001 to VFBnnn, splitting each value separately on
    /// ',' and keeping non-empty pieces, so values never merge across keys. Example: VFB001 "0,1,"
    /// and VFB002 "2,3" give [0, 1, 2, 3].
    /// </summary>
    private List<string> GetBezierList(AssimpMetadata assimpBezier)
    {

        List<string> strBezierList = new List<string>();

        string strTmpKey = "";

        int intBezier;
        if (int.TryParse(assimpBezier.MetadataValue.ToString(), NumberStyles.Any,
            CultureInfo.InvariantCulture, out intBezier))
        {
            for (int j = 1; j <= intBezier; j++)
            {

                // Builds the same three-digit key as in GetParamList by hand: 5 gives "VFB005", 42
                // gives "VFB042", 120 gives "VFB120".
                if (j < 10)
                {
                    strTmpKey = "VFB00" + j.ToString();
                }
                else if (j < 100)
                {
                    strTmpKey = "VFB0" + j.ToString();
                }
                else
                {
                    strTmpKey = "VFB" + j.ToString();
                }

                if (metaDataKeys.Contains(strTmpKey))
                {
                    if (metaDataCollection.TryGetValue(strTmpKey, out AssimpMetadata bezierString))
                    {
                        string strTmp = bezierString.MetadataValue.ToString();
                        // A value without any comma adds nothing, so a single number stored alone
                        // under one key is not included.
                        if (strTmp.Contains(","))
                        {
                            foreach (string s in strTmp.Split(','))
                            {
                                if (s != "")
                                {
                                    strBezierList.Add(s);
                                }
                            }
                        }
                    }
                }
            }
        }

        return strBezierList;
    }

    /// <summary>
    /// Splits on '#' and returns the segment right after the first segment equal to "VFM", "VFMAT",
    /// "VFP", "VFPRE", "VFT" or "VFTEX"; returns null if there is none or it is the last segment,
    /// e.g. "VFP#door#x" gives "door".
    /// </summary>
    private string ReturnMappingString(string strIn)
    {

        string strOut = null;

        // Tag comparison is exact and case-sensitive, so "vfm#steel" gives null.
        string[] tmpIn = strIn.Split('#');
        bool bStore = false;

        foreach (string s in tmpIn)
        {

            // This test runs before the tag test, so the segment right after a tag is returned
            // even if it is itself a tag: "VFM#VFT#x" gives "VFT".
            if (bStore)
            {
                strOut = s;
                break;
            }

            if (s == "VFM" || s == "VFMAT" || s == "VFP" || s == "VFPRE" || s == "VFT" || s == "VFTEX")
            {
                bStore = true;
            }
        }

        return strOut;

    }

}
