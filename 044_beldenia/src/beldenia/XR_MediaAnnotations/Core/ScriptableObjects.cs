using UnityEngine;

namespace beldenia.XR_MediaAnnotations.Core
{
    /// <summary>
    /// Specified set of all <see cref="PrefabPatternSCO"/> files.
    /// </summary>
    [CreateAssetMenu(fileName = "New Set", menuName = "XR Annotations/Set", order = 1)]
    public class PrefabSetSCO : ScriptableObject
    {
        /// <summary>
        /// You need to add a <see cref="PrefabPatternSCO"/> file for every <see cref="PrefabTypes"/> type you wish to use.
        /// </summary>
        public PrefabPatternSCO[] AnnotationPatterns;
    }


    /// <summary>
    /// Specified set of all <see cref="MimePrefabSCO"/> files.
    /// </summary>
    [CreateAssetMenu(fileName = "New Set", menuName = "XR Annotations/Set SCO", order = 1)]
    public class SettingSCO : ScriptableObject
    {
        /// <summary>
        /// Not read by the Annotator; prefab selection uses PrefabSetSCO.
        /// </summary>
        public MimePrefabSCO[] AnnotationPatterns;
    }

    /// <summary>
    /// Specified Prefab that shall represents an annotation object.
    /// </summary>
    [CreateAssetMenu(fileName = "New Pattern", menuName = "XR Annotations/PatternSCO", order = 2)]
    public class PrefabPatternSCO : ScriptableObject
    {
        /// <summary>
        /// Prefab uses the type referred to the <see cref="PrefabTypes"/> enum.
        /// </summary>
        public PrefabTypes  PrefabType;
        /// <summary>
        /// Prefab that will be instanced as an annotation.
        /// </summary>
        public GameObject   AnnotationPrefab;
    }

     /// <summary>
    /// Specified Mime type that shall use the given Prefab.
    /// </summary>
    [CreateAssetMenu(fileName = "New MimeType", menuName = "XR Annotations/MimeType", order = 2)]
    public class MimePrefabSCO : ScriptableObject
    {
        /// <summary>
        /// Uses multiple [composit] type or single type of prefabs. 
        /// </summary>
        public MimeType[] AccordingMimeTypes;
        /// <summary>
        /// Prefab that will be instanced as an annotation.
        /// </summary>
        public GameObject   AnnotationPrefab;
    }
}
