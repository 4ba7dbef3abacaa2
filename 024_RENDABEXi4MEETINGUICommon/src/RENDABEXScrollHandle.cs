/*
 * A Selectable for a scrollbar handle that holds a Scrollbar reference; its pointer enter and exit
 * overrides only call the base behaviour.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.UI.Common
{
    public class RENDABEXScrollHandle : Selectable
    {
        public Scrollbar scrollBar;

        public override void OnPointerEnter(PointerEventData eventData)
        {
            base.OnPointerEnter(eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            base.OnPointerExit(eventData);
        }
    }
}
