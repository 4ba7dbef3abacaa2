// Stand-in for TextMeshPro's dropdown: a list of options and the chosen index (the engine
// stand-in's DropdownBase), with a TextMeshPro text as its caption; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : DropdownBase<TMP_Text>
    {
        protected override void ShowCaption(TMP_Text caption, string text) => caption.text = text;
    }
}
