using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CSVConfiguration;
using UnityEngine.Networking;
using UnityEngine.Assertions;
using System.Text.RegularExpressions;
using PathCreation.Utility;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>
/// This is the parser for the CSV import whith local and remote file reader
/// </summary>

namespace ObjMapping {
    /// <summary>
    /// Applies CSV mapping rules to a loaded model. The common file runs first, then the one next
    /// to the model, so later rules act on the result of earlier ones.
    /// </summary>
    public class ObjectMapping : MonoBehaviour {
        private CSVObjectMapping          mapping;
        private CSVReader                 reader;
        public  string                    result = "";
        /// <summary>
        /// Static, so the last "position" rule read by any instance wins.
        /// </summary>
        public static float[]             PlayerPos { get; private set; }        // get the players position


        /// <summary>
        /// This method load the mapping file from the wrkspace directory and the local mapping file belonging to the FBX file
        /// </summary>
        /// <param name="loadedObject"></param>
        /// <param name="filePath"></param>
        public void StartMapping(GameObject loadedObject, string filePath) {
            string mappingFile = GetCommonMappingFile(filePath);
            if (mappingFile != null) {
                ReadCSVMapping(loadedObject, mappingFile);  // read the common mapping
            }
            // The local mapping file has the model's name with a .csv extension.
            mappingFile = Path.ChangeExtension(filePath, ".csv");
            if (mappingFile != null && File.Exists(mappingFile))
            {
                ReadCSVMapping(loadedObject, mappingFile);  // read the assets local mapping
            }
        }

        /// <summary>
        /// From the workspace directory get the VirtualFactory.csv file if it exists
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private string GetCommonMappingFile(string filePath)
        {
            string workSpacemappingFile = Path.Combine(Directory.GetCurrentDirectory(), "VirtualFactory.csv");
            if (File.Exists(workSpacemappingFile))
            {
                return workSpacemappingFile;
            }
            workSpacemappingFile = Path.Combine(Path.GetDirectoryName(filePath) ?? "", "VirtualFactory.csv");
            if (File.Exists(workSpacemappingFile))
            {
                return workSpacemappingFile;
            }
            return null;
        }

        /// <summary>
        /// Read a local mapping file and map all parts of the FBX GameObject found in the mapping
        /// </summary>
        /// <param name="loadedObject"></param>
        /// <param name="mapFile"></param>
        private void ReadCSVMapping(GameObject loadedObject, string mapFile) {
            // Each read adds another CSVReader component to this object.
            reader = gameObject.AddComponent<CSVReader>();
            reader.Read(mapFile);
            mapping  = reader.ObjectMapping;
            MapObjects(loadedObject, mapping);
        }

        /// <summary>
        /// coroutine for CSV file download via http protocol
        /// </summary>
        /// <param name="loadedObject"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        IEnumerator WebMappingRequest(GameObject loadedObject, string uri) {
            // On WebGL, memory is freed and a few frames pass before the download starts.
            if (Application.platform == RuntimePlatform.WebGLPlayer) {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }

            // A HEAD request is sent first, so a missing file ends the coroutine with a warning
            // rather than an error.
            using (UnityWebRequest FileCheckRequest = UnityWebRequest.Head(uri)) 
            {
                FileCheckRequest.SendWebRequest();
                while (!FileCheckRequest.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (FileCheckRequest.result == UnityWebRequest.Result.ConnectionError || FileCheckRequest.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogWarning("can not find file on Server: " + FileCheckRequest.error);
                    yield break;
                }
            }

            UnityWebRequest webRequest = UnityWebRequest.Get(uri);
            UnityWebRequestAsyncOperation operation = webRequest.SendWebRequest();
            while (!operation.isDone) {
                yield return new WaitForEndOfFrame();
            }
            if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityWebRequest.Result.ProtocolError) {
                Debug.LogError("Object Mapping Request Error at load " + uri + " : " + webRequest.error);
                webRequest.Dispose();
                yield break;
            }
            result = webRequest.downloadHandler.text;
            if (result.Length > 0) {
                // Uses the reader from an earlier local read, or adds one if none has run.
                if (reader == null)
                    reader = gameObject.AddComponent<CSVReader>();
                reader.ReadData(result);
                mapping  = reader.ObjectMapping;
                MapObjects(loadedObject, mapping);
            }
            webRequest.Dispose();
        }

        /// <summary>
        /// Maps all objects found at the FBX after the CSV file are read
        /// </summary>
        /// <param name="loadedFbx"></param>
        /// <param name="objMap"></param>
        public void MapObjects(GameObject loadedFbx, CSVObjectMapping objMap) {
            // All "grp" entries are applied before all "obj" entries, so a single-object rule can
            // override a group rule.
            foreach (KeyValuePair<string, CSVObjectMappingEntry> pair in objMap)
            {
                CSVObjectMappingEntry map = pair.Value;
                if (map.Type == "grp")
                {
                    List <GameObject> allObjects = FindObjectByParentNamePattern(loadedFbx, map.Pattern); // search the grp objects
                    MapObjectsAction(allObjects, map);
                }
            }
            foreach (KeyValuePair<string, CSVObjectMappingEntry> pair in objMap) // search the obj objects
            {
                CSVObjectMappingEntry map = pair.Value;
                if (map.Type == "obj")
                {
                    List<GameObject> allObjects = FindObjectByNamePattern(loadedFbx, map.Pattern);
                    MapObjectsAction(allObjects, map);
                }
            }
        }

        /// <summary>
        /// This method dispatch the mapping commands
        /// </summary>
        /// <param name="allObjects"></param>
        /// <param name="map"></param>
        private void MapObjectsAction(List <GameObject> allObjects, CSVObjectMappingEntry map)
        {
            string allParam = "";
            int i;

            // Gathers the parameters up to the first empty one. The joined string is not used
            // below.
            for (i = 0; i < map.Parameter.Count; i++)
            {
                if (map.Parameter[i].ToString() == "")
                {
                    break;
                }
                allParam += map.Parameter[i]?.ToString() + ", ";
            }
            // Commands are matched without regard to case. Unknown commands are ignored.
            switch (map.Command.ToLower())
            {
                case "create":
                    // "create" acts only when the prefab is "light".
                    if (map.Prefab.ToLower() == "light")
                        DoObjectMapping.CreateLightObjects(allObjects, map);
                    break;
                case "replace":
                    DoObjectMapping.CreateObjects(allObjects, map, true);
                    break;
                case "additional":
                    DoObjectMapping.CreateObjects(allObjects, map, false);
                    break;
                case "material":
                    DoObjectMapping.ChangeObjectMaterial(allObjects, map);
                    break;
                case "texture":
                    DoObjectMapping.AddTextureToObject(allObjects, map);
                    break;
                case "color":
                    DoObjectMapping.AddColorToObject(allObjects, map);
                    break;
                case "remove":
                    DoObjectMapping.RemoveComponenFromObject(allObjects, map.Prefab);
                    break;
                case "position":
                    // Reads 4 values from the parameters; the player start is set by whichever
                    // position rule comes last.
                    PlayerPos = DoObjectMapping.ParseStringListToFloat(map.Parameter, 4);
                    break;
                default:
                    
                    break;
            }
        }


        /// <summary>
        /// This methods search GameObject patterns bbelonging to a group object 
        /// </summary>
        /// <param name="loadedFbx"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private static List<GameObject> FindObjectByParentNamePattern(GameObject loadedFbx, string pattern)
        {
            List<GameObject> allObjects = new List<GameObject>();
            // Includes loadedFbx itself, so the root can match too.
            Transform[] transforms = loadedFbx.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transforms)
            {
                if (WildcardMatch(pattern, trans.gameObject.name))
                {
                    // A matching group brings in all its descendants with a MeshRenderer. Nested
                    // matches are deduplicated by the Contains check.
                    Transform[] subTrans = trans.gameObject.GetComponentsInChildren<Transform>();
                    foreach (Transform tr in subTrans)
                    {
                        // Only objects with a MeshRenderer are mapped. Contains is a linear
                        // search, so large groups cost quadratic time.
                        if (tr.gameObject.GetComponent<MeshRenderer>() != null && !allObjects.Contains(tr.gameObject))
                        {
                            allObjects.Add(tr.gameObject);
                        }
                    }
                }
            }
            return allObjects;
        }


        /// <summary>
        /// search for the GameObject patterns belonging to a single object
        /// </summary>
        /// <param name="loadedFbx"></param>
        /// <param name="pattern"></param>
        /// <returns></returns>
        private static List<GameObject> FindObjectByNamePattern(GameObject loadedFbx, string pattern)
        {
            List<GameObject> allObjects = new List<GameObject>();
            Transform[] transforms = loadedFbx.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transforms)
            {
                if (WildcardMatch(pattern, trans.gameObject.name))
                {
                    if (trans.gameObject.GetComponent<MeshRenderer>() != null && !allObjects.Contains(trans.gameObject))
                    {
                        allObjects.Add(trans.gameObject);
                    }
                }
            }
            return allObjects;
        }

        /// <summary>
        /// this is the pattern matcher, using a regex function
        /// </summary>
        /// <param name="strWithWildCards"></param>
        /// <param name="testString"></param>
        /// <returns></returns>
        private static bool WildcardMatch(string strWithWildCards, string testString)
        {
            // Only * and ? are wildcards; every other character is literal. The match covers the
            // whole name and is case sensitive. Example: "Door*" matches "Door_01" but not
            // "MainDoor".
            string pattern = "^" + Regex.Escape(strWithWildCards).Replace(@"\?", ".").Replace(@"\*", ".*") + "$";
            return Regex.IsMatch(testString, pattern);
        }
    }
}
