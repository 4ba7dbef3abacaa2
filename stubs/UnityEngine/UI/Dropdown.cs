// Stand-in for the game engine's Dropdown: a list of options and the chosen index (DropdownBase),
// with the engine's Text as its caption; nothing is drawn.
namespace UnityEngine.UI
{
    public class Dropdown : DropdownBase<Text>
    {
        protected override void ShowCaption(Text caption, string text) => caption.text = text;
    }
}
