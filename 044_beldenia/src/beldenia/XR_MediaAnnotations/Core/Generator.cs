/*
 * Converts JSON text into an AnnotationContainer with Newtonsoft.Json, reporting failure through a
 * bool and an error string instead of throwing. It also builds a fixed two-group sample container
 * and serializes it as indented JSON, logging and returning the text. That sample shows the format
 * DeserializeStructure reads.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace beldenia.XR_MediaAnnotations.Core
{
    public class Generator
    {
        /// <summary>
        /// Tries deserializing given JSON string into an <see cref=" AnnotationContainer"/>.
        /// </summary>
        /// <param name="_json">JSON annotation list.</param>
        /// <param name="_structure">Deserialized <see cref="AnnotationContainer"/>.</param>
        /// <param name="_error">Error message in case deserialisation failed.</param>
        /// <returns>True if deserialisation was successful.</returns>
        public static bool DeserializeStructure(string _json, out AnnotationContainer _structure, out string _error)
        {
            try
            {
                _structure = JsonConvert.DeserializeObject<AnnotationContainer>(_json);
                // A structure that parses but fails IsValid is returned as it is, not null,
                // together with false.
                if (_structure.IsValid() == false)
                {
                    _error = "Deserialisation failed. Some objects were not found";
                    return false;
                }
                _error = "";
                return true;
            }
            catch (Exception _e)
            {
                _structure = null;
                _error = _e.ToString();
                return false;
            }
        }
        
        private static AnnotationContainer createAnnotationContainer()
        {
            // Both sample groups share this one anchor, placed one unit above the target's origin.
            Anchor _anchor = new Anchor(Vector3.up, Quaternion.identity);
            Content[] _contents = { new Content(Content_Types.ScrollableTextContentTypes.Body, Source.Internal, "", "<color=#FCF77A>Test Body</color>", 0) };
            AnnotationObject[] _annotObjs = { new AnnotationObject(PrefabTypes.RENDABEX_Scrollable_Text, _contents, _anchor, new string[]{"BodyBackgroundColor:8491B8","HeaderBackgroundColor:#FCF77A"}) };

            Content[] _contents2 = { new Content(Content_Types.ScrollableTextContentTypes.Body, Source.Internal, "", "<color=#c1EA75>Test Body</color>", 0) ,
                                     new Content(Content_Types.ScrollableTextContentTypes.Header, Source.Internal, "", "<color=#C1EA75>Test Header</color>", 0)};
            AnnotationObject[] _annotObjs2 = { new AnnotationObject(PrefabTypes.RENDABEX_Scrollable_Text, _contents2, _anchor, new string[] { "BodyBackgroundColor:#2C3F27", "HeaderBackgroundColor:#162469" }) };
            
            AnnotationGroup _group = new AnnotationGroup("TestObject 01", _annotObjs);
            AnnotationGroup _group2 = new AnnotationGroup("TestObject 02", _annotObjs2);
            
            return new AnnotationContainer(new AnnotationGroup[] {_group,_group2 });
        }
        
        public static string SerializeTest()
        {
            // Ignoring reference loops skips any property that would point back to an object
            // already being written.
            string _json = JsonConvert.SerializeObject(createAnnotationContainer(), new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, Formatting = Formatting.Indented });
            Debug.Log("JsonString:\n" + _json);
            return _json;
        }
    }
}
