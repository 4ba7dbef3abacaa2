/*
 * Data model that annotation JSON is read into: a container holds groups, each group names a
 * target object and lists annotation objects, and each object carries a prefab type, contents, an
 * anchor pose and optional parameters. Setters are private, so Json.NET fills instances through
 * the [JsonConstructor] constructors, matching JSON properties to constructor parameter names.
 * Anchor relies on its only constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace beldenia.XR_MediaAnnotations.Core
{
    [System.Serializable]
    public class Anchor
    {
        /// <summary>
        /// Position and rotation are relative to the target object that Annotator parents the
        /// annotation to.
        /// </summary>
        public UnityEngine.Vector3 LocalPosition { get; private set; }
        public UnityEngine.Quaternion LocalRotation { get; private set; }

        public Anchor(UnityEngine.Vector3 localPosition, UnityEngine.Quaternion localRotation)
        {
            LocalPosition = localPosition;
            LocalRotation = localRotation;
        }
    }

    [System.Serializable]
    public class AnnotationContainer
    {
        public AnnotationGroup[] AnnotationGroup { get; private set; }

        [JsonConstructor]
        public AnnotationContainer(AnnotationGroup[] annotationGroup)
        {
            AnnotationGroup = annotationGroup;
        }
    }

    [System.Serializable]
    public class AnnotationGroup
    {
        public string Target { get; private set; }
        public AnnotationObject[] AnnotationObjects { get; private set; }

        [JsonConstructor]
        public AnnotationGroup(string target, AnnotationObject[] annotationObjects)
        {
            Target = target;
            AnnotationObjects = annotationObjects;
        }
    }

    [System.Serializable]
    public class AnnotationObject
    {
        /// <summary>
        /// PrefabType is written and read as the enum member's name rather than its number, and a
        /// missing optionalParameters value leaves OptionalParameters null.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public PrefabTypes PrefabType { get; private set; }
        public Content[] Contents { get; private set; }
        public Anchor Anchor { get; private set; }
        public string[] OptionalParameters { get; private set; }

        [JsonConstructor]
        public AnnotationObject(PrefabTypes prefabType, Content[] contents, Anchor anchor, 
            string[] optionalParameters = null)
        {
            PrefabType = prefabType;
            Contents = contents;
            Anchor = anchor;
            OptionalParameters = optionalParameters;
        }
    }
}
