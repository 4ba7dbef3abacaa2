using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace beldenia.XR_MediaAnnotations.Core
{
    /// <summary>
    /// Localized position of Annotation object relative to target (parent) object.
    /// </summary>
    [System.SerializableAttribute]
    public class Anchor
    {
        /// <summary>
        /// Private setters are still filled from JSON through the constructor whose parameter names
        /// match the property names.
        /// </summary>
        public Vector3 LocalPosition { get; private set; }
        public Quaternion LocalRotation { get; private set; }

        public Anchor(Vector3 localPosition, Quaternion localRotation)
        {
            LocalPosition = localPosition;
            LocalRotation = localRotation;
        }
    }
    
    
    /// <summary>
    /// Contains all <see cref="AnnotationGroup"/>s.
    /// </summary>
    [System.SerializableAttribute]
    public class AnnotationContainer
    {
        /// <summary>
        /// Attach iterates this array directly; a missing property in the JSON leaves it null.
        /// </summary>
        public AnnotationGroup[] AnnotationGroup { get; private set; }

        /// <param name="annotationGroup">List of <see cref="AnnotationGroup"/>s.</param>
        [JsonConstructor]
        public AnnotationContainer(AnnotationGroup[] annotationGroup)
        {
            AnnotationGroup = annotationGroup;
        }
    }
    
    
    /// <summary>
    /// Target object and its specified annotations.
    /// </summary>
    [System.SerializableAttribute]
    public class AnnotationGroup
    {
        /// <summary>
        /// Matched by exact GameObject name during lookup, despite the partial-name note below.
        /// </summary>
        public string               Target                  { get; private set; }
        public AnnotationObject[]   AnnotationObjects       { get; private set; }

        /// <param name="target">Target object's GameObject name or part of name if using multiple </param>
        [JsonConstructor]
        public AnnotationGroup(string target, AnnotationObject[] annotationObjects)
        {
            Target              = target;
            AnnotationObjects   = annotationObjects;
        }
    }
    
    /// <summary>
    /// Descripes structural- and content related attributes. 
    /// </summary>
    [System.SerializableAttribute]
    public class AnnotationObject
    {
        /// <summary>
        /// Serialised as the enum name, not the number, so renaming enum members breaks existing
        /// JSON.
        /// </summary>
        [JsonConverter (typeof(StringEnumConverter))]
        public PrefabTypes  PrefabType          { get; private set; }
        public Content[]    Contents            { get; private set; }
        public Anchor       Anchor              { get; private set; }
        /// <summary>
        /// May be null when omitted.
        /// </summary>
        public string[]     OptionalParameters  { get; private set; }
        
        /// <param name="prefabType">Check <see cref="PrefabTypes"/> enum for all types.</param>
        /// <param name="contents">Actual content such as image or text.</param>
        /// <param name="anchor">Placement relative to parent object.</param>
        /// <param name="optionalParameters">Additional functionality to existing component, such as <see cref="WrapContent"/> to wrap the underlying text inside the component's text viewer.</param>
        [JsonConstructor]
        public AnnotationObject(PrefabTypes prefabType, Content[] contents, Anchor anchor, string[] optionalParameters = null)
        {
            PrefabType          = prefabType;
            Contents            = contents;
            Anchor              = anchor;
            OptionalParameters  = optionalParameters;
        }
    }
}
