/*
 * Checks that an annotation container is complete. It returns false for a null container, a null
 * or empty group array, any group with no annotation objects, or any object lacking an anchor or
 * contents.
 */
using beldenia.XR_MediaAnnotations;
using beldenia.XR_MediaAnnotations.Core;
using UnityEngine;

namespace beldenia.XR_MediaAnnotations
{
    public static class AnnotationExtension
    {
        public static bool IsValid(this AnnotationContainer _container)
        {
            if (_container == null || _container.AnnotationGroup == null || _container.AnnotationGroup.Length == 0) return false;

            return !System.Array.Exists(_container.AnnotationGroup, g =>
            g.AnnotationObjects == null || g.AnnotationObjects.Length == 0 ||
            System.Array.Exists(g.AnnotationObjects, o => o.Anchor == null || o.Contents == null || o.Contents.Length == 0)
            );
        }
    }
}
