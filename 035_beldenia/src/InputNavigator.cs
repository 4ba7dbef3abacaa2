/*
 * Moves UI focus downward when Tab is pressed: Unity's navigation finds the Selectable below the
 * currently selected object and selects it, and an input field also gets its text caret placed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputNavigator : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {

            // The null-conditional chain gives null when nothing is selected or nothing lies
            // below, and then Tab does nothing.
            GameObject tempInputField =  EventSystem.current?.currentSelectedGameObject?.GetComponent<Selectable>()?.FindSelectableOnDown()?.gameObject;

            if (tempInputField != null)
            {
                var inputField = tempInputField.GetComponent<InputField>();
                if (inputField != null) {
                    inputField.OnPointerClick(new PointerEventData(EventSystem.current));  //if it's an input field, also set the text caret
                }
                EventSystem.current.SetSelectedGameObject(tempInputField.gameObject, new BaseEventData(EventSystem.current));
            }
        }
    }
}
