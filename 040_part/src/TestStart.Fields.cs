using System.IO;
using UnityEngine;
using beldenia.XR_MediaAnnotations.Core;

/// <summary>
/// The scene half of TestStart: the inspector fields, and the start of the annotations from the
/// JSON file on the root object.
/// </summary>
public partial class TestStart
{
    #region Fields

    public static TestStart instance;

    public string jsonFilePath;
    public GameObject rootObject;
    public PrefabSetSCO annotationTemplates;

    #endregion Fields

    #region Start

    /// <summary>
    /// Attaches the annotations of the JSON file to the root object; without a file path the
    /// Generator's test structure is used.
    /// </summary>
    void Start()
    {
        if (rootObject == null)
        {
            Debug.Log("TestStart: no root object, nothing attached");
            return;
        }

        string _json;
        if (string.IsNullOrEmpty(jsonFilePath))
        {
            _json = Generator.SerializeTest();
        }
        else if (File.Exists(jsonFilePath))
        {
            _json = File.ReadAllText(jsonFilePath);
        }
        else
        {
            Debug.LogWarning("TestStart: JSON file not found: " + jsonFilePath);
            return;
        }

        Annotator.Attach(rootObject, _json, annotationTemplates);
    }

    #endregion Start
}
