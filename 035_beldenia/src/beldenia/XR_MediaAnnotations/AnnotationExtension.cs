/*
 * Returns true only when a container has at least one group, every group has at least one
 * annotation object, and every object has an Anchor and a non-empty Contents array; a null
 * container or an empty level gives false.
 */
using beldenia.XR_MediaAnnotations.Core;
using System;

namespace beldenia.XR_MediaAnnotations {
    public static class AnnotationExtension {

        public static bool IsValid (this AnnotationContainer _container) {
            if (_container == null || _container.AnnotationGroup == null || _container.AnnotationGroup.Length == 0)
                return false;

            // Check for null values in child data
            return !Array.Exists(_container.AnnotationGroup, g => { return g.AnnotationObjects == null || g.AnnotationObjects.Length == 0 || Array.Exists(g.AnnotationObjects, o => { return o.Anchor == null || o.Contents == null || o.Contents.Length == 0; }); });
        }
    }
}
