/*
 * Instantiates annotation prefabs under objects in a Unity scene and fills them with content,
 * taken either from a JSON or already-parsed annotation structure or from positional string
 * arrays. On the structure path, each group's target is found by a depth-first name search, a
 * prefab is picked per annotation type from a prefab set, placed at the anchor, stripped of
 * inherited scale and given its content. The string-array path (AttachSingle, AttachSignal)
 * centres the annotation on the target mesh's bounds, and AttachSingle also hides the target's
 * renderers and may add a signal annotation by rewriting the same array. ChangeTransformOfSpecific
 * moves existing annotations onto another object's mesh centre. The public entry points share a
 * static prefab-set cache: the last non-null set overwrites it, and later null arguments fall back
 * to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using beldenia.XR_MediaAnnotations.UI;
using UnityEngine;

namespace beldenia.XR_MediaAnnotations.Core
{
    public class Annotator
    {
        /// <summary>
        /// Last non-null prefab set passed to any Attach method. A later call that passes null uses
        /// it; when both are null, the call does nothing.
        /// </summary>
        public static PrefabSetSCO _prefabSetSCO = null;
        public static string _jsonStruct = null;
        
        /// <summary>
        /// Parses the JSON through Generator.DeserializeStructure. On failure the error is logged
        /// as a warning and nothing is attached.
        /// </summary>
        public static void Attach(GameObject _targetRootObject, string _jsonStructure, PrefabSetSCO _annotationSet,
            bool _enableColliderInWorldSpace = true, params Type[] _additionalCanvasComponents)
        {
            if (!Generator.DeserializeStructure(_jsonStructure, out var structure, out var error))
            {
                Debug.LogWarning($"Failed deserializing JSON:\n{error}");
                return;
            }
            
            Attach(_targetRootObject, structure, _annotationSet, _enableColliderInWorldSpace,
                _additionalCanvasComponents);
        }

        public static void Attach(GameObject _targetRootObject, AnnotationContainer _structure,
            PrefabSetSCO _annotationSet, bool _enableColliderInWorldSpace = true, params Type[] _additionalCanvasComponents)
        {
            // An explicit set replaces the static cache, and a null one falls back to it. With
            // neither available, the method returns silently without logging.
            if (_annotationSet == null)
            {
                if (_prefabSetSCO == null)
                {
                    return;
                }
                else
                {
                    _annotationSet = _prefabSetSCO;
                }
            }
            else
            {   
                _prefabSetSCO = _annotationSet;
            }
            // Types that do not derive from Component are dropped with a warning; e.g.
            // {typeof(AudioSource), typeof(string)} passes only AudioSource on. A null or empty
            // array takes the call below, which adds no extra components.
            if (_additionalCanvasComponents != null)
            {
                if (_additionalCanvasComponents.Length > 0)
                {
                    List<Type> _validComponents = new List<Type>();
                    for (int i = 0; i < _additionalCanvasComponents.Length; i++)
                    {
                        if (_additionalCanvasComponents[i].IsSubclassOf(typeof(Component)))
                        {
                            _validComponents.Add(_additionalCanvasComponents[i]);
                        }
                        else
                        {
                            Debug.LogWarning($"'{_additionalCanvasComponents[i]}' is no valid Unity Component.");
                        }
                    }
                    
                    attach(_targetRootObject, _structure, _annotationSet, _enableColliderInWorldSpace,
                        _validComponents.ToArray());
                    return;   
                }
            }
            
            attach(_targetRootObject, _structure, _annotationSet, _enableColliderInWorldSpace);
        }
        /// <summary>
        /// Builds a signal annotation from a positional array: [1] is the prefab type name, [2] the
        /// content type, [3] the Source name, [4] a repeat interval that must parse as a float, [5]
        /// is used for both content strings, and [6] holds semicolon-separated optional parameters.
        /// The parameter shadows the static cache, so the cache is reached through the class name.
        /// </summary>
        public static void AttachSignal(GameObject _targetRootObject,  PrefabSetSCO _prefabSetSCO, string[] parameters)
        {
            if (_prefabSetSCO == null)
            {
                if (Annotator._prefabSetSCO == null)
                {
                    return;
                }
                else
                {
                    _prefabSetSCO = Annotator._prefabSetSCO;
                }
            }
            else
            {   
                Annotator._prefabSetSCO = _prefabSetSCO;
            }
            //sets Content and Anchor
            
            //Content
            Source src;
            // A name that does not match leaves src at the enum's default value; the same holds
            // for typ below.
            Enum.TryParse(parameters[3], true, out src);
       
            Content _content = new Content(parameters[2], src, parameters[5],parameters[5], float.Parse(parameters[4]));
            Content[] newContent = { _content };
            
            string[] _optionalParameters = parameters[6].Split(';');
            PrefabTypes typ;
            System.Enum.TryParse<PrefabTypes>(parameters[1], true, out typ);
            //Anchor
            Quaternion _localRotation = new Quaternion(0,0,0,0);
            // The local position is the centre of the target mesh's bounds, averaging min and max
            // on each axis; e.g. min (-1,0,2) and max (3,4,2) give (1,2,2). The target must have a
            // MeshFilter.
            Vector3 _localPosition = new Vector3((_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x  + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y  + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z  + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z) / 2);
            // Setting eulerAngles replaces the zero-initialised quaternion with a -90 degree turn
            // about the x-axis.
            _localRotation.eulerAngles = new Vector3(-90, 0, 0);
            Anchor _anchor = new Anchor(_localPosition, _localRotation);
            
            PrefabPatternSCO _patternSco = resolvePrefab(_prefabSetSCO, typ);
            BaseComponent _signalComponent = attachAnnotation(_targetRootObject, _patternSco.AnnotationPrefab, _anchor);
            _signalComponent.SetContent(newContent, _optionalParameters);
            _signalComponent.SetSize(_targetRootObject);
            Vector2 newBounds =_signalComponent.CanvasRectTransform.sizeDelta;
            // Makes the canvas square using its longer side, e.g. 300x120 becomes 300x300.
            _signalComponent.CanvasRectTransform.sizeDelta = new Vector2(newBounds.x > newBounds.y ? newBounds.x : newBounds.y, newBounds.x > newBounds.y ? newBounds.x : newBounds.y);
            // Divides the canvas size by 10 and multiplies its scale by 10 until the width is at
            // most 200, which keeps size times scale unchanged. For example, 3000 becomes 300 and
            // then 30, with the scale multiplied by 100.
            while (_signalComponent.CanvasRectTransform.sizeDelta.x > 200)
            {
                _signalComponent.CanvasRectTransform.sizeDelta = new Vector2(_signalComponent.CanvasRectTransform.sizeDelta.x/10,_signalComponent.CanvasRectTransform.sizeDelta.y/10);
                _signalComponent.CanvasRectTransform.localScale = new Vector3(_signalComponent.CanvasRectTransform.localScale.x*10,_signalComponent.CanvasRectTransform.localScale.y*10,_signalComponent.CanvasRectTransform.localScale.z*10);

            }

            // Shifts the signal along its own y-axis, since Translate defaults to local space. The
            // distance is 500 minus its current local z, multiplied by its world y scale.
            _localPosition = new Vector3(0, -_signalComponent.transform.localPosition.z + 500, 0);
            _signalComponent.transform.Translate(_localPosition * _signalComponent.transform.lossyScale.y);

        }
        /// <summary>
        /// Uses the same positional layout as AttachSignal, plus [7] holding signal options, so the
        /// array needs at least eight entries. Returns null only when no prefab set is given or
        /// cached. When a signal is created, the array is rewritten in place, so the caller sees
        /// the signal values afterwards.
        /// </summary>
        public static BaseComponent AttachSingle(GameObject _targetRootObject,  PrefabSetSCO _prefabSetSCO, string[] parameters, string[] multireferences = null)
        {
            if (_prefabSetSCO == null)
            {
                if (Annotator._prefabSetSCO == null)
                {
                    return null;
                }
                else
                {
                    _prefabSetSCO = Annotator._prefabSetSCO;
                }
            }
            else
            {   
                Annotator._prefabSetSCO = _prefabSetSCO;
            }
            //sets Content and Anchor
            
            //Content
            PrefabTypes typ;

            System.Enum.TryParse<PrefabTypes>(parameters[1], true, out typ);
            //Content
            Source src;
            Annotator._prefabSetSCO = _prefabSetSCO;
            Enum.TryParse(parameters[3], true, out src);

            Quaternion _localRotation = new Quaternion(0,0,0,0);
            Vector3 _localPosition = new Vector3((_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x  + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y  + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z  + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z) / 2);
            Anchor _anchor = new Anchor(_localPosition, _localRotation);
            
            PrefabPatternSCO _patternSco = resolvePrefab(_prefabSetSCO, typ);
            BaseComponent _baseComponent = attachAnnotation(_targetRootObject, _patternSco.AnnotationPrefab, _anchor);
            string[] _optionalParameters = parameters[6].Split(';');
            string ContentURL = parameters[5];
            string ContentType = parameters[2];
            float RepeatAfter = 0;
            // RepeatAfter stays 0 when [4] does not parse.
            float.TryParse(parameters[4], out RepeatAfter);
            string CheckedURL = "";
            // getURLorPlaceholderURL returns a URL for immediate use and also takes a callback.
            // The callback recomputes the URL and, only when it differs from the value held in
            // CheckedURL, rebuilds the contents and pushes them through UpdateContent. The lambda
            // captures the CheckedURL variable itself, so it compares against whatever the
            // variable holds when it runs.
            CheckedURL = RENDABEXNetworkLoadModel.getURLorPlaceholderURL(ContentURL,  () => {
                string _CheckedURL = RENDABEXNetworkLoadModel.getURLorPlaceholderURL(ContentURL);
                if (string.Compare(CheckedURL, _CheckedURL) == 0)
                {
                    return;
                }

                Content newContent = new Content(ContentType, src, _CheckedURL, _CheckedURL, RepeatAfter); 
                Content[] _updatedContent = createContentList(newContent, _baseComponent, multireferences);
                _baseComponent.UpdateContent(_updatedContent, _optionalParameters);
                return;
                
            });
            Content _content = new Content(ContentType, src, CheckedURL, CheckedURL, RepeatAfter); 
            Content[] _newContent = createContentList(_content, _baseComponent, multireferences);
            
            // The contents are stored on the component before SetContent runs, and SetSize then
            // fits the component to the target.
            _baseComponent.contents = _newContent;
            
            _baseComponent.SetContent(_newContent, _optionalParameters);
            _baseComponent.SetSize(_targetRootObject);
            // Hides the target and every renderer beneath it, so only the annotation stays
            // visible; GetComponentsInChildren also includes the target's own renderer. Any
            // exception here is logged and the method carries on.
            try
            {
                if (_targetRootObject.GetComponent<Renderer>())
                {
                    _targetRootObject.GetComponent<Renderer>().enabled = false;

                }
                if (_targetRootObject.GetComponentInChildren<Renderer>())
                {
                    foreach (var _bls in _targetRootObject.GetComponentsInChildren<Renderer>())
                    {
                        _bls.enabled = false;
                    }
                }
            }
            catch (Exception _e)
            {
                Debug.Log("Error: " + _e);
            }

            // A signal is added unless [6] or [7] contains "Signal:false" or "NoSignal".
            if (!parameters[6].Contains("Signal:false") && !parameters[6].Contains("NoSignal") && !parameters[7].Contains("Signal:false")  && !parameters[7].Contains("NoSignal"))
            {
                //create signal
                bool alreadyHasSignal = false;
                // An existing RENDABEX_Signal among the direct children prevents a second signal
                // on repeated calls.
                for (int _i = 0; _i< _targetRootObject.transform.childCount; _i++)
                {
                    if (_targetRootObject.transform.GetChild(_i).GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Signal>())
                    {
                        alreadyHasSignal = true;
                    }
                }

                // Header text annotations never get a signal.
                if (!alreadyHasSignal && !parameters[1].Contains("RENDABEX_Header_Text"))
                {
                    // Rewrites the array into the layout AttachSignal reads. It keeps [2] as the
                    // content type and uses "!" as the signal content. Options come from [7] when
                    // it is non-empty, otherwise from a fixed default.
                    parameters[0] = _targetRootObject.name + "_Signal";
                    parameters[1] = "RENDABEX_Signal";
                    parameters[3] = "Local";
                    parameters[4] = "0";
                    parameters[5] = "!";
                    if (parameters[7] != "")
                    {
                        parameters[6] = parameters[7];
                    }
                    else
                    {
                        parameters[6] = "AlwaysFaceKamera:true;SeeThrough:false";
                    }
                    

                    AttachSignal(_targetRootObject, _prefabSetSCO, parameters);
                    
                }
                
            }
         

          
            return _baseComponent;

        }

        /// <summary>
        /// With no multireferences, returns the single content. Otherwise it builds one content per
        /// entry, all sharing type, source, url and repeat interval, fills a multi-reference dialog
        /// on the component and returns the array.
        /// </summary>
        private static Content[] createContentList(Content content, BaseComponent _baseComponent, string[] multireferences = null)
        {
            Content[] resultContent;
            if (multireferences != null)
            {
                AnnotMultiReference annotMultiReference = new AnnotMultiReference();
                annotMultiReference.annotRefereces = new List<AnnotReference>();
                resultContent = new Content[multireferences.Length];
                
                try
                {
                    for (int i = 0; i < multireferences.Length; i++)
                    {
                        resultContent[i] = new Content(content.Type,
                            content.Source, content.Url,
                            "",
                            content.RepeateAfter);
                        // Each entry is split on ';'. The last two parts become the button image
                        // and label, and the leading parts, rejoined with ';', form the item
                        // reference. E.g. "a;b;img;lbl" gives reference "a;b", image "img" and
                        // label "lbl", while "a;img;lbl" gives reference "a".
                        string[] multiReferenceElements = multireferences[i].Split(';');
                        resultContent[i].ItemReference = multiReferenceElements[0];

                        for (int j = 1; j < multiReferenceElements.Length - 2; j++)
                        {
                            resultContent[i].ItemReference += ";" + multiReferenceElements[j];
                        }
                        
                        AnnotReference _newAnnotationReference = new AnnotReference()
                        {
                            urlRefernce = multiReferenceElements.Length > 0
                                ? resultContent[i].ItemReference
                                : "",
                            urlButtonImg = multiReferenceElements.Length > 1
                                ? multiReferenceElements[multiReferenceElements.Length - 2]
                                : "",
                            labelReference = multiReferenceElements.Length > 2
                                ? multiReferenceElements[multiReferenceElements.Length - 1]
                                : ""

                        };
                        annotMultiReference.annotRefereces.Add(_newAnnotationReference);
                    }
                }
                catch (Exception _e)
                {
                    // An exception ends the loop and is logged. The dialog still receives the
                    // references added so far, and later slots of the result stay null.
                    Debug.Log("Error in AttachSingle: " + _e.Message);
                }
                _baseComponent.MultiReferenceDialog(annotMultiReference);
            }
            else
            {
                resultContent = new Content[] { content};
            }
            
            return resultContent;
        }

        /// <summary>
        /// Moves each direct child of originAnnotationParent whose name contains [1]. The object
        /// named [0] is found with GameObject.Find, and the child's world position becomes the
        /// centre of that object's mesh while its world rotation matches that object; the child
        /// stays under its original parent. Content is then set from [2] to [6] as in AttachSignal.
        /// </summary>
        public static void ChangeTransformOfSpecific(GameObject originAnnotationParent,
            string[] parameters)
        {
            Transform targetRootObject = GameObject.Find(parameters[0]).transform;
            // Content goes to the last matching child's BaseComponent, or to this first one found
            // in the hierarchy when no child matches.
            BaseComponent baseComponent = originAnnotationParent.GetComponentInChildren<BaseComponent>();
            // GetComponentInChildren<Transform> returns the parent's own transform, so this loop
            // enumerates its direct children. ToList takes a snapshot because the loop reparents
            // them.
            foreach (Transform _annotation in originAnnotationParent.GetComponentInChildren<Transform>().Cast<Transform>().ToList())
            {
                if (!_annotation.name.Contains(parameters[1])) continue;
                
                //move specific annotation
                baseComponent = _annotation.GetComponent<BaseComponent>();
                // Temporary reparenting lets the bounds centre be set in the target's local space
                // and read back as a world position. SetParent keeps the world pose, so restoring
                // the old parent and reapplying the position leaves the annotation there.
                Transform parentRef = _annotation.parent;
                _annotation.SetParent(targetRootObject);
                _annotation.rotation = targetRootObject.rotation;
                _annotation.transform.localPosition = new Vector3((targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x  + targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x) / 2, (targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y  + targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y) / 2, (targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z  + targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z) / 2);
                var position = _annotation.position;
                _annotation.SetParent(parentRef);
                _annotation.position = position;
                // The target's renderers are hidden as in AttachSingle.
                if (targetRootObject.GetComponent<Renderer>())
                {
                    targetRootObject.GetComponent<Renderer>().enabled = false;

                }
                if (targetRootObject.GetComponentInChildren<Renderer>())
                {
                    foreach (var _bls in targetRootObject.GetComponentsInChildren<Renderer>())
                    {
                        _bls.enabled = false;
                    }
                }
            }

            Source src;
            Enum.TryParse(parameters[3], true, out src);
            Content _content = new Content(parameters[2], src, parameters[5],parameters[5], float.Parse(parameters[4]));
            Content[] newContent = { _content };
            string[] _optionalParameters = parameters[6].Split(';');
            baseComponent.SetContent(newContent, _optionalParameters);
        }
        
        /// <summary>
        /// Builds all target lookups in one tree walk. For each group whose target was found, every
        /// annotation object is placed at its anchor, has inherited scale undone, gets its collider
        /// state set, receives the extra canvas components and then its content, in that order.
        /// Groups whose target is missing are skipped with a warning.
        /// </summary>
        private static void attach(GameObject _targetRootObject, AnnotationContainer _structure,
            PrefabSetSCO _annotationSet, bool _enableColliderInWorldSpace, params Type[] _additionalCanvasComponents)
        {
            var targetNames = _structure.AnnotationGroup.Select((n) => n.Target).ToList();
            var targets = locateTargets(_targetRootObject.transform, targetNames);
            foreach (var annotationGroup in _structure.AnnotationGroup)
            {
                if (targets.TryGetValue(annotationGroup.Target, out var target))
                {
                    foreach (var annotationObject in annotationGroup.AnnotationObjects)
                    {
                        var prefabPattern = resolvePrefab(_annotationSet, annotationObject.PrefabType);
                        
                        var behaviour = attachAnnotation(target, prefabPattern.AnnotationPrefab, annotationObject.Anchor);
                        NormalizeTransform(behaviour);
                        behaviour.SetColliderState(_enableColliderInWorldSpace);
                        behaviour.AddComponentsToCanvas(_additionalCanvasComponents);
                        behaviour.SetContent(annotationObject.Contents, annotationObject.OptionalParameters);
                    }
                }
                else
                {
                    Debug.LogWarning($"Could not find target '{annotationGroup.Target}' in object's structure.");
                }
            }
        }

        /// <summary>
        /// Divides the local scale by the local scale of every ancestor up to the root, which
        /// cancels inherited scale. Under a parent scaled 2 whose parent is a root scaled 5, a
        /// local scale of 1 becomes 0.1, giving a world scale of 1. Rotation is not considered.
        /// </summary>
        private static void NormalizeTransform(BaseComponent _baseComponent)
        {
            for (var _parentTransform = _baseComponent.transform; _parentTransform != _baseComponent.transform.root; _parentTransform = _parentTransform.transform.parent)
            {
                _baseComponent.transform.localScale = new Vector3(_baseComponent.transform.localScale.x / _parentTransform.transform.parent.localScale.x, _baseComponent.transform.localScale.y / _parentTransform.transform.parent.localScale.y, _baseComponent.transform.localScale.z / _parentTransform.transform.parent.localScale.z);
            }
        }
        
        /// <summary>
        /// Returns name-to-object matches found at or below _root. findTarget removes names from
        /// _names as it matches them, so the list must be one the caller owns.
        /// </summary>
        private static Dictionary<string, GameObject> locateTargets(Transform _root, List<string> _names)
        {
            var result = new Dictionary<string, GameObject>();
            var namesCounter = _names.Count;
            findTarget(_root, _names, ref namesCounter, result);
            return result;
        }
        
        private static void findTarget(Transform _current, List<string> _names, ref int _namesCounter,
            Dictionary<string, GameObject> _dict)
        {
            // When two groups share a target name, the list holds it twice, so a second object
            // with that name also matches. That match only triggers the duplicate warning, and
            // both groups use the first object.
            if (_names.Contains(_current.gameObject.name))
            {
                _names.Remove(_current.gameObject.name);
                _namesCounter -= 1;

                var target = _current.gameObject;
                if (_dict.ContainsKey(target.name))
                {
                    Debug.LogWarning($"Duplicate target! -> {target.name}");
                }
                else
                {
                    _dict.Add(target.name, target);
                }
            }

            // Stops descending once every listed name has been matched. Siblings already in the
            // loop still check for a match but do not recurse further.
            if (_namesCounter > 0 && _current.childCount > 0)
            {
                foreach (Transform child in _current)
                {
                    findTarget(child, _names, ref _namesCounter, _dict);
                }
            }
        }
        
        /// <summary>
        /// Takes the first pattern in the set's array whose type matches, so with duplicate types
        /// the earlier entry wins.
        /// </summary>
        private static PrefabPatternSCO resolvePrefab(PrefabSetSCO _annotationSet, PrefabTypes _prefabType)
        {
            var match = _annotationSet.AnnotationPatterns.First(p => p.PrefabType == _prefabType);
            if (match == null)
            {
                Debug.LogWarning($"Could not find matching PrefabPatternSCO for Prefab Type {_prefabType}");
            }

            return match;
        }
        /// <summary>
        /// Instantiates the prefab as a child of the target and applies the anchor relative to it.
        /// The prefab's root object must carry a BaseComponent.
        /// </summary>
        private static BaseComponent attachAnnotation(GameObject _target, GameObject _annotationPrefab,
            Anchor _anchor)
        {
            var instance = UnityEngine.Object.Instantiate(_annotationPrefab, _target.transform);
            var behaviour = instance.GetComponent<BaseComponent>();
            var tr = behaviour.gameObject.transform;
            tr.localPosition = _anchor.LocalPosition;
            tr.localRotation = _anchor.LocalRotation;

            return behaviour;
        }
    }
}
