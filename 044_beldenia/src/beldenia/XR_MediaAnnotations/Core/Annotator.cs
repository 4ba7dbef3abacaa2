/*
 * Instantiates annotation prefabs under parts of a target GameObject hierarchy and fills them with
 * content. The two Attach overloads take JSON text or an AnnotationContainer. They find each
 * group's target by exact GameObject name, pick the prefab pattern that matches the requested
 * PrefabTypes value, place the instance at its anchor, and hand it contents and optional
 * parameters. AttachSingle and AttachSignal instead take a positional string array and place one
 * annotation at the centre of the target's mesh bounds. AttachSingle also hides the target's
 * renderers and may chain into AttachSignal. Every public entry point reads and updates the shared
 * static prefab set, so a null set falls back to the last one supplied.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using beldenia.XR_MediaAnnotations.UI;

namespace beldenia.XR_MediaAnnotations.Core
{
    public class Annotator
    {
        /// <summary>
        /// Last non-null prefab set passed to any attach method. Later calls that pass null use it,
        /// and while it is still null those calls return without attaching anything.
        /// </summary>
        public static PrefabSetSCO _prefabSetSCO;
        public static string _jsonStruct;
        
        /// <summary>
        /// Attaches annotations based on JSON structure from serialized annotation list and specified annotation prefabs.
        /// </summary>
        /// <param name="_targetRootObject">Root GameObject of Target Object.</param>
        /// <param name="_jsonStructure">Annotation list in JSON format.</param>
        /// <param name="_annotationSet">More information <see cref="PrefabSetSCO"/></param>
        /// <param name="_additionalCanvasComponents">You can specify additional Components that shall be attached to every Canvas.</param>            
        public static void Attach(GameObject _targetRootObject, string _jsonStructure, PrefabSetSCO _annotationSet, bool _enableColliderInWorldSpace = true, params System.Type[] _additionalCanvasComponents)
        {
            // On failure the warning carries either the exception text or the validity message
            // produced by Generator, and nothing is attached.
            if (Generator.DeserializeStructure(_jsonStructure, out var _parsedStructure, out var _error) == false)
            {
                Debug.LogWarning("Failed deserializing JSON:\n" + _error);
                return;
            }
            
            Attach(_targetRootObject, _parsedStructure, _annotationSet, _enableColliderInWorldSpace, _additionalCanvasComponents);
        }
        
        /// <summary>
        /// Attaches annotations based on <see cref="AnnotationContainer"/> and specified annotation prefabs.
        /// </summary>
        /// <param name="_targetRootObject">Root GameObject of Target Object.</param>
        /// <param name="_annotationSet">Binds serialized <see cref="PrefabTypes"/> with Annotation prefab.</param>
        /// <param name="_additionalCanvasComponents">You can specify additional Components that shall be attached to every Canvas.</param>
        public static void Attach(GameObject _targetRootObject, AnnotationContainer _structure, PrefabSetSCO _annotationSet, bool _enableColliderInWorldSpace = true, params System.Type[] _additionalCanvasComponents)
        {
            // A non-null set replaces the shared cache. A null set takes the cache instead, and if
            // the cache is empty too the call returns silently.
            if (_annotationSet == null)
            {
                if (_prefabSetSCO == null)
                    return;
                else
                    _annotationSet = _prefabSetSCO;
            }
            else
                _prefabSetSCO = _annotationSet;

            // Verify given components.
            if (_additionalCanvasComponents != null && _additionalCanvasComponents.Length > 0)
            {
                // Keeps only types that derive from UnityEngine.Component. Component itself fails
                // IsSubclassOf and is dropped with a warning. If every type is dropped, an empty
                // array is still passed on.
                List<System.Type> _componentTypes = new List<System.Type>();
                for (int i = 0; i < _additionalCanvasComponents.Length; i++)
                {
                    if (_additionalCanvasComponents[i].IsSubclassOf(typeof(Component)))
                        _componentTypes.Add(_additionalCanvasComponents[i]);
                    else
                        Debug.LogWarning($"'{_additionalCanvasComponents[i]}' is no valid Unity Component.");
                }
                attach(_targetRootObject, _structure, _annotationSet, _enableColliderInWorldSpace, _componentTypes.ToArray());
            }
            else
                attach(_targetRootObject, _structure, _annotationSet, _enableColliderInWorldSpace);

            

        }
        /// <summary>
        /// Reads entries 1 to 6 of parameters, so the array needs at least seven entries.
        /// float.Parse throws on a non-numeric entry 4, and the target must carry a MeshFilter.
        /// </summary>
        public static void AttachSignal(GameObject _targetRootObject,PrefabSetSCO _prefabSetSCO, string[] parameters)
        {
            if (_prefabSetSCO == null)
            {
                if (Annotator._prefabSetSCO == null)
                    return;
                else
                    _prefabSetSCO = Annotator._prefabSetSCO;
            }
            else
                Annotator._prefabSetSCO = _prefabSetSCO;

            //0 parameters[0]   Target
            //1 parameters[1]   PrefabType
            //2 parameters[2]   URL
            //3 parameters[3]   Source
            //4 parameters[4]   RepeateAfter
            //5 parameters[5]   Target2 or OriginalURL
            //6 parameters[6]   OptionalParameters

            Source _source;
            // The TryParse result is ignored, so an unknown source name leaves _source at the
            // enum's default value; the same holds for the prefab type below.
            System.Enum.TryParse(parameters[3], true, out _source);

            Content _contentUrl = new Content(parameters[2],_source, parameters[5], parameters[5], float.Parse(parameters[4]), null);
            Content[] contents = new Content[] { _contentUrl};
            string[] optionalParameters = parameters[6].Split(';');
            PrefabTypes _pType;
            System.Enum.TryParse(parameters[1], true , out _pType);
            Quaternion quaternion = new Quaternion(0, 0, 0, 0);
            // Midpoint of the mesh bounds in mesh-local space, for example min.x -1 and max.x 3
            // give x 1. It is used as localPosition under the target, which shares that local
            // space.
            Vector3 postion = new Vector3((_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z) / 2);
            // Assigning eulerAngles replaces the whole quaternion, tilting the annotation -90
            // degrees about X.
            quaternion.eulerAngles = new Vector3(-90, 0, 0);
            Anchor _anchor = new Anchor(postion, quaternion);
            var _pattern = resolvePrefab(_prefabSetSCO, _pType);
            var _comp = attachAnnotation(_targetRootObject, _pattern.AnnotationPrefab, _anchor);
            _comp.SetContent(contents,optionalParameters);
            _comp.SetSize(_targetRootObject);

            // Makes the canvas square using its larger side, so 1500 by 900 becomes 1500 by 1500.
            Vector2 size = _comp.CanvasRectTransform.sizeDelta;
            _comp.CanvasRectTransform.sizeDelta = new Vector2(size.x > size.y ? size.x : size.y, size.x > size.y ? size.x : size.y);
            // Divides the rect size by ten and multiplies the scale by ten until the width is at
            // most 200, keeping the drawn size. For example 1500 becomes 150 at ten times the
            // scale after one pass, and a width of exactly 200 is left alone.
            while (_comp.CanvasRectTransform.sizeDelta.x > 200)
            {
                _comp.CanvasRectTransform.sizeDelta = new Vector2(_comp.CanvasRectTransform.sizeDelta.x / 10, _comp.CanvasRectTransform.sizeDelta.y / 10);
                _comp.CanvasRectTransform.localScale = new Vector3(_comp.CanvasRectTransform.localScale.x*10, _comp.CanvasRectTransform.localScale.y * 10, _comp.CanvasRectTransform.localScale.z * 10);
            }
            // Vertical offset that cancels the annotation's local z and adds 0.5 divided by the
            // mean local scale of the root's first child. For example z 0.2 and a mean scale of 2
            // give y = -0.2 + 0.25 = 0.05. The root must have at least one child.
            postion = new Vector3(0f, -_comp.transform.localPosition.z + (0.5f/((_comp.transform.root.GetChild(0).localScale.x+ _comp.transform.root.GetChild(0).localScale.y+ _comp.transform.root.GetChild(0).localScale.z)/3)), 0f);
            // Translate works in the annotation's own space by default, and the offset is
            // multiplied by its world Y scale.
            _comp.transform.Translate(postion * _comp.transform.lossyScale.y);

        }
        /// <summary>
        /// Returns null only when no prefab set is available. Needs seven entries, plus an eighth
        /// unless entry 6 contains "signal:false" or "nosignal", because the &amp;&amp; chain below
        /// reads entry 7 only after those tests pass. A non-null multireferences array turns the
        /// single content into one content per reference.
        /// </summary>
        public static BaseComponent AttachSingle(GameObject _targetRootObject, PrefabSetSCO _prefabSetSCO, string[] parameters, string[] multireferences = null)
        {
            if (_prefabSetSCO == null)
            {
                if (Annotator._prefabSetSCO == null)
                    return null;
                else
                    _prefabSetSCO = Annotator._prefabSetSCO;
            }
            else
                Annotator._prefabSetSCO = _prefabSetSCO;

            //0 parameters[0]   Target
            //1 parameters[1]   PrefabType
            //2 parameters[2]   URL
            //3 parameters[3]   Source
            //4 parameters[4]   RepeateAfter
            //5 parameters[5]   Target2 or OriginalURL
            //6 parameters[6]   OptionalParameters

            PrefabTypes _pType;
            System.Enum.TryParse(parameters[1], true, out _pType);
            
            Annotator._prefabSetSCO = _prefabSetSCO;
            Source _source;
            System.Enum.TryParse(parameters[3], true, out _source);
            // Identity rotation, unlike the -90 degree tilt AttachSignal applies.
            Quaternion quaternion = Quaternion.identity;
            
            Anchor _anchor = new Anchor(
                new Vector3((_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.x + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.x)/2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.y + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.y) / 2, (_targetRootObject.GetComponent<MeshFilter>().mesh.bounds.min.z + _targetRootObject.GetComponent<MeshFilter>().mesh.bounds.max.z) / 2), quaternion);
            var _pattern = resolvePrefab(_prefabSetSCO, _pType);
            var _comp = attachAnnotation(_targetRootObject, _pattern.AnnotationPrefab, _anchor);

            string[] optionalParameters = parameters[6].Split(';');
            string _tempTarget = parameters[5];
            string _tempURL = parameters[2];
            float repeateAfter = 0;
            // Unlike AttachSignal, a non-numeric repeat value does not throw; TryParse leaves it
            // at 0.
            float.TryParse(parameters[4], out repeateAfter);
            Content[] contents = createContentList(new Content(_tempURL, _source, _tempTarget, _tempTarget, repeateAfter, _tempTarget),_comp,multireferences);
            _comp.contents = contents;
            _comp.SetContent(contents, optionalParameters);
            _comp.SetSize(_targetRootObject);
            // Hides every Renderer on the target and all its descendants, which by now includes
            // any inside the freshly instantiated annotation. Exceptions are logged, not rethrown.
            try
            {
                if (_targetRootObject.GetComponent<Renderer>())
                    _targetRootObject.GetComponent<Renderer>().enabled = false;

                if (_targetRootObject.GetComponentInChildren<Renderer>())
                {
                    foreach (var component in _targetRootObject.GetComponentsInChildren<Renderer>())
                        component.enabled = false;
                }
            }
            catch(System.Exception err)
            {
                Debug.LogError("Error: "+err);
            }

            // A signal is considered only when neither the options in entry 6 nor those in entry 7
            // contain "signal:false" or "nosignal".
            if (!parameters[6].Contains("signal:false") && !parameters[6].Contains("nosignal") && !parameters[7].Contains("signal:false") && !parameters[7].Contains("nosignal"))
            {
                // add becomes true when a direct child of the target already carries a
                // RENDABEX_Signal, which blocks a second signal. Deeper descendants are not
                // checked.
                bool add = false;
                for (int i = 0; i < _targetRootObject.transform.childCount; i++)
                {
                    if (_targetRootObject.transform.GetChild(i).GetComponent<beldenia.XR_MediaAnnotations.UI.RENDABEX_Signal>())
                    {
                        add = true;
                    }
                }
                if (!add && !parameters[1].Contains("RENDABEX_Header_Text"))
                {
                    // Rewrites the caller's array in place, so after this method returns entries 0
                    // and 1 and 3 to 6 hold the signal's values. Entry 7, if non-empty, becomes
                    // the signal's options; otherwise a fixed default option string is used.
                    parameters[0] = _targetRootObject.name + "_Signal";
                    parameters[1] = "RENDABEX_Signal";
                    parameters[3] = "Local";
                    parameters[4] = "0";
                    parameters[5] = "!";
                    if (parameters[7] != "")
                        parameters[6] = parameters[7];
                    else
                        parameters[6] = "AlwaysFaceKamera:true;SeeThrough:false";
                    // The signal is attached to the same target object, not to the annotation just
                    // created.
                    AttachSignal(_targetRootObject, _prefabSetSCO, parameters);
                }
            }
            return _comp;
        }

        /// <summary>
        /// With references, builds one Content per reference string and registers a matching button
        /// entry in the component's multi-reference dialog. Without references, it wraps the given
        /// content in a one-element array. Each string is split on ';': all parts but the last two
        /// form the item reference, the second-to-last is the button image and the last is the
        /// label. For example "a;b;img.png;Label" gives "a;b", "img.png" and "Label". With two
        /// parts, the image slot takes the first part and the label is empty.
        /// </summary>
        private static Content[] createContentList(Content content,BaseComponent component, string[] multireferences = null)
        {
            Content[] contents;
            if (multireferences != null)
            {

                AnnotMultiReference multireferencesItem = new AnnotMultiReference();
                multireferencesItem.annotRefereces = new List<AnnotReference>();
                contents = new Content[multireferences.Length];
                // An exception ends the loop and leaves the later array slots null. The dialog
                // still receives the entries added so far.
                try
                {
                    for (int i = 0; i < multireferences.Length; i++)
                    {
                        contents[i] = new Content(content.Type, content.Source, content.Url, "", content.RepeateAfter, content.OrginalURL);
                        string[] multireference = multireferences[i].Split(';');
                        contents[i].ItemReference = multireference[0];
                        contents[i].OrginalURL = multireference[0];
                        for (int j = 1; j < multireference.Length - 2; j++)
                        {
                            contents[i].ItemReference += ";" + multireference[j];
                            contents[i].OrginalURL += ";" + multireference[j];
                        }
                        //0 = target
                        //1 = ""
                        //2 = imagreference
                        //3 = label
                        multireferencesItem.annotRefereces.Add(
                            new AnnotReference {
                                urlRefernce = (multireference.Length > 0) ? contents[i].ItemReference : "",
                                urlButtonImg = (multireference.Length > 1) ? multireference[multireference.Length - 2] : "",
                                labelReference = (multireference.Length > 2) ? multireference[multireference.Length - 1] : ""});
                    }
                }catch(System.Exception err)
                {
                    Debug.LogError("Error in AttachSingle: "+ err.Message);
                }
                component.MultiReferenceDialog(multireferencesItem);
            }
            else
            {
                contents = new Content[] { content };
            }

            return contents;
        }

        /// <summary>
        /// Moves matching children to the world position of the mesh-bounds centre of the object
        /// named by parameters[0] and aligns their rotation. It then hides that object's renderers
        /// and sets new content built from entries 2 to 6. parameters[0] must name an active scene
        /// object, since GameObject.Find skips inactive ones.
        /// </summary>
        public static void ChangeTransformOfSpecific(GameObject originAnnotationParent, string[] parameters)
        {
            Transform targetTransform = GameObject.Find(parameters[0]).transform;
            // Receives the content when no child name matches. With several matches, the last
            // matching child wins.
            BaseComponent _targetComponent = originAnnotationParent.GetComponentInChildren<BaseComponent>();
            // GetComponentInChildren<Transform> returns the parent's own Transform, and iterating
            // a Transform yields its direct children, so only direct children are tested.
            foreach (Transform trans in originAnnotationParent.GetComponentInChildren<Transform>())
            {
                if (trans.name.Contains(parameters[1]))
                {
                    _targetComponent = trans.GetComponent<beldenia.XR_MediaAnnotations.UI.BaseComponent>();
                    Transform currentParent = trans.parent;
                    int siblingIndex = trans.GetSiblingIndex();
                    // Temporarily reparents so the bounds centre, which is in the target's local
                    // space, can be set as localPosition and read back as a world position. The
                    // original parent and sibling order are then restored while keeping that world
                    // position.
                    trans.SetParent(targetTransform);
                    trans.rotation = targetTransform.rotation;
                    trans.transform.localPosition = new Vector3((targetTransform.GetComponent<MeshFilter>().mesh.bounds.min.x + targetTransform.GetComponent<MeshFilter>().mesh.bounds.max.x) / 2, (targetTransform.GetComponent<MeshFilter>().mesh.bounds.min.y + targetTransform.GetComponent<MeshFilter>().mesh.bounds.max.y) / 2, (targetTransform.GetComponent<MeshFilter>().mesh.bounds.min.z + targetTransform.GetComponent<MeshFilter>().mesh.bounds.max.z) / 2);
                    Vector3 pos = trans.position;
                    trans.SetParent(currentParent);
                    trans.SetSiblingIndex(siblingIndex);
                    trans.position = pos;

                    if (targetTransform.GetComponent<Renderer>())
                        targetTransform.GetComponent<Renderer>().enabled = false;

                    if (targetTransform.GetComponentInChildren<Renderer>())
                    {
                        foreach (var component in targetTransform.GetComponentsInChildren<Renderer>())
                            component.enabled = false;
                    }
                }
            }

            Source _source;
            System.Enum.TryParse(parameters[3], true, out _source);
            // float.Parse throws on a non-numeric entry 4.
            Content _contentUrl = new Content(parameters[2], _source, parameters[5], parameters[5], float.Parse(parameters[4]), null);
            Content[] contents = new Content[] { _contentUrl };
            string[] optionalParameters = parameters[6].Split(';');
            _targetComponent.SetContent(contents, optionalParameters);

        }

        /// <summary>
        /// All targets are matched by exact name in one depth-first search, and groups that share a
        /// target name reuse the same object. Each annotation is instantiated, rescaled to cancel
        /// its ancestors' scale, and given collider state and extra canvas components before its
        /// content is set.
        /// </summary>
        private static void attach(GameObject _targetRootObject, AnnotationContainer _structure, PrefabSetSCO _annotationSet, bool _enableColliderInWorldSpace, params System.Type[] _additionalCanvasComponents)
        {
            // A fresh list is needed because locateTargets removes names from it as they are
            // found.
            List<string> _targetNames = _structure.AnnotationGroup.Select(n => n.Target).ToList();
            
            Dictionary<string, GameObject> _targetTransforms = locateTargets(_targetRootObject.transform, _targetNames);
            
            foreach (var _group in _structure.AnnotationGroup)
            {
                if (_targetTransforms.TryGetValue(_group.Target, out var _target))
                {
                    foreach (var _annotObj in _group.AnnotationObjects)
                    {
                        PrefabPatternSCO _pattern = resolvePrefab(_annotationSet, _annotObj.PrefabType);
                        var _comp = attachAnnotation(_target, _pattern.AnnotationPrefab, _annotObj.Anchor);
                        NormalizeTransform(_comp);
                        _comp.SetColliderState(_enableColliderInWorldSpace);
                        _comp.AddComponentsToCanvas(_additionalCanvasComponents);
                        _comp.SetContent(_annotObj.Contents , _annotObj.OptionalParameters);
                    }
                }
                else
                    Debug.LogWarning($"Could not find target '{_group.Target}' in object's structure.");
            }
        }
        
        /// <summary>
        /// Divides the annotation's local scale by the local scale of every ancestor up to and
        /// including the root. An annotation of scale 1 under a parent of 2 and a root of 5 ends at
        /// 0.1 locally, which is about 1 in world space when no ancestor is rotated.
        /// </summary>
        private static void NormalizeTransform(BaseComponent _baseComponent)
        {
            for (var t = _baseComponent.transform; t != _baseComponent.transform.root; t = t.transform.parent)
            {
                _baseComponent.transform.localScale = new Vector3(_baseComponent.transform.localScale.x / t.transform.parent.localScale.x,
                                                                _baseComponent.transform.localScale.y / t.transform.parent.localScale.y,
                                                                _baseComponent.transform.localScale.z / t.transform.parent.localScale.z);
            }
        }
        
        /// <summary>
        /// Recursively searches down the hierarchy finding all transforms in given parameter _root and it's childrens matching with given paramter _names.
        /// </summary>
        /// <param name="_root">Root to search in.</param>
        /// <param name="_names">List of names to use as pattern when locating transofms.</param>
        /// <returns></returns>
        private static Dictionary<string, GameObject> locateTargets(Transform _root, List<string> _names)
        {
            Dictionary<string, GameObject> _dict = new Dictionary<string, GameObject>();

            var _namesCounter = _names.Count;
            // Names that match no object are simply absent from the returned dictionary.
            findTarget(_root, _names, ref _namesCounter, _dict);

            return _dict;
        }

        /// <summary>
        /// Pre-order depth-first walk that starts at the root itself. Each hit removes one
        /// occurrence of the name and decrements the counter, so once all names are found no
        /// further subtrees are entered. A second object with an already-found name is considered
        /// only if the name was listed more than once, and is then reported as a duplicate rather
        /// than stored.
        /// </summary>
        private static void findTarget(Transform _current, List<string> _names, ref int _namesCounter, Dictionary<string, GameObject> _dict)
        {
            if (_names.Contains(_current.gameObject.name))
            {
                _names.Remove(_current.gameObject.name);
                _namesCounter--;
                var _go = _current.gameObject;
                if (_dict.ContainsKey(_go.name))
                    Debug.LogWarning("Duplicate target! -> " + _go.name);
                else
                    _dict.Add(_go.name, _go);
            }
            
            if (_namesCounter > 0 && _current.childCount > 0)
                foreach (Transform child in _current)
                    findTarget(child, _names, ref _namesCounter, _dict);
        }

        /// <summary>
        /// The first pattern with the requested type wins. If none matches, it logs a warning and
        /// returns null.
        /// </summary>
        private static PrefabPatternSCO resolvePrefab(PrefabSetSCO _annotationSet, PrefabTypes _prefabType)
        {
            var _pattern = _annotationSet.AnnotationPatterns.FirstOrDefault(p => p.PrefabType == _prefabType);
            if (_pattern == null)
                Debug.LogWarning($"Could not find matching PrefabPatternSCO for Prefab Type {_prefabType}");
            return _pattern;
        }

        /// <summary>
        /// Instantiates as a child of the target, so the anchor's position and rotation are
        /// relative to it. The prefab must carry BaseComponent on its root object.
        /// </summary>
        private static BaseComponent attachAnnotation(GameObject _target, GameObject _annotationPrefab, Anchor _anchor)
        {
            var _go = GameObject.Instantiate(_annotationPrefab, _target.transform);
            var _comp = _go.GetComponent<BaseComponent>();
            var _spawn = _comp.gameObject.transform;

            _spawn.localPosition    = _anchor.LocalPosition;
            _spawn.localRotation    = _anchor.LocalRotation;

            return _comp;
        }
    }
}
