/*
 * Moves UI selection to the selectable below the current one when Tab is pressed, clicking an
 * input field first so it receives focus for typing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.UI.Common
{
    public class InputNavigator : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                // Each ?. step yields null if there is no event system, no selection or no
                // Selectable, so pressing Tab then does nothing.
                Selectable next = EventSystem.current?.currentSelectedGameObject?.GetComponent<Selectable>()?.FindSelectableOnDown();

                if (next != null)
                {

                    InputField inputfield = next.GetComponent<InputField>();
                    if (inputfield != null)
                        inputfield.OnPointerClick(new PointerEventData(EventSystem.current));

                    EventSystem.current.SetSelectedGameObject(next.gameObject, new BaseEventData(EventSystem.current));
                }
            }
        }
    }
}
