/*
 * Unity asset types that can be created from the XR Annotations create menu. A PrefabSetSCO lists
 * pattern assets, each tying one PrefabTypes value to a prefab, and Annotator picks the first
 * matching pattern. A SettingSCO lists MimePrefabSCO assets, each tying a set of MimeType values
 * to a prefab.
 */
using UnityEngine;

namespace beldenia.XR_MediaAnnotations.Core
{
    [CreateAssetMenu(fileName = "New Set", menuName = "XR Annotations/Set", order = 1)]
    public class PrefabSetSCO : ScriptableObject
    {
        public PrefabPatternSCO[] AnnotationPatterns;
    }

    [CreateAssetMenu(fileName = "New Set", menuName = "XR Annotations/Set SCO", order = 1)]
    public class SettingSCO : ScriptableObject
    {
        public MimePrefabSCO[] AnnotationPatterns;
    }

    [CreateAssetMenu(fileName = "New Pattern", menuName = "XR Annotations/PatternSCO", order = 2)]
    public class PrefabPatternSCO : ScriptableObject
    {
        public PrefabTypes PrefabType;
        public GameObject AnnotationPrefab;
    }

    [CreateAssetMenu(fileName = "New MimeType", menuName = "XR Annotations/MimeType", order = 2)]
    public class MimePrefabSCO : ScriptableObject
    {
        public MimeType[] AccordingMimeTypes;
        public GameObject AnnotationPrefab;
    }
}
