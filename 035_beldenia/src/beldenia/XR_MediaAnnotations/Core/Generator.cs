/*
 * Converts between JSON and the annotation structure using Json.NET. DeserializeStructure is the
 * parsing step that Annotator.Attach relies on. The test region builds a small two-group sample
 * and logs it as JSON.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace beldenia.XR_MediaAnnotations.Core
{
    public class Generator
    {
        /// <summary>
        /// Returns true with an empty error only when parsing succeeds and IsValid accepts the
        /// result. A thrown exception yields a null structure and the full exception text. A
        /// structure that IsValid rejects is still handed out along with the false result.
        /// </summary>
        public static bool DeserializeStructure(string _json, out AnnotationContainer _structure, out string _error)
        {
            try
            {
                _structure = JsonConvert.DeserializeObject<AnnotationContainer>(_json);
                if (!_structure.IsValid())
                {
                    _error = "Deserialisation failed. Some objects were not found";
                    return false;
                }
                
                _error = string.Empty;
                return true;
            }
            catch (System.Exception _e)
            {
                _structure = null;
                _error = _e.ToString();
                return false;
            }
        }
        
        #region TestMethods
        
        /// <summary>
        /// Builds a sample with two groups, targeting objects named "TestObject 01" and "TestObject
        /// 02". Each group holds one scrollable text annotation placed one unit up with no
        /// rotation, and the second annotation carries both a body and a header. Optional
        /// parameters use the Key:Value form.
        /// </summary>
        private static AnnotationContainer createAnnotationContainer()
        {
            var anchor = new Anchor(Vector3.up, Quaternion.identity);
            // Scrollable 1
            var bodyA = new Content(Content_Types.ScrollableTextContentTypes.Body, Source.Internal, string.Empty, 
                "<color=#FCF77A>Test Body</color>");
            var ob1 = new Content[] { bodyA };
            
            // Scrollable 2
            var bodyB = new Content(Content_Types.ScrollableTextContentTypes.Body, Source.Internal, string.Empty,
                "<color=#c1EA75>Test Body</color>");
            var headerB = new Content(Content_Types.ScrollableTextContentTypes.Header, Source.Internal, string.Empty,
                "<color=#C1EA75>Test Header</color>");
            var ob2 = new Content[] { bodyB, headerB };
            
            var testAnnotaionObject01 =
                new AnnotationObject(PrefabTypes.RENDABEX_Scrollable_Text, ob1, anchor, 
                    new [] { "BodyBackgroundColor:8491B8", "HeaderBackgroundColor:#FCF77A" });
            var testAnnotaionObject02 =
                new AnnotationObject(PrefabTypes.RENDABEX_Scrollable_Text, ob2, anchor,
                    new [] { "BodyBackgroundColor:#2C3F27", "HeaderBackgroundColor:#162469" });

            var testAnnotationGroup01 = new AnnotationGroup("TestObject 01", new [] { testAnnotaionObject01 });
            var testAnnotationGroup02 = new AnnotationGroup("TestObject 02", new [] { testAnnotaionObject02 });
            return new AnnotationContainer(new [] { testAnnotationGroup01, testAnnotationGroup02 });
        }
        
        public static string SerializeTest()
        {
            var obj = createAnnotationContainer();
            // Ignoring reference loops makes the serializer skip self-referencing properties
            // instead of throwing, and indented formatting keeps the logged output readable.
            var json = JsonConvert.SerializeObject(obj, new JsonSerializerSettings()
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Formatting = Formatting.Indented
            });
            Debug.Log($"JsonString:\n{json}");
            return json;
        }

        #endregion
    }
}
