/*
 * A Unity UI button whose pointer-enter and pointer-down overrides only call the base Button
 * behavior, plus a method that destroys the GameObject set in deleteMe.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RENDABEXButton : UnityEngine.UI.Button
{

    public GameObject deleteMe;

    public bool init = false;

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
    }

    public void DeleteMe()
    {
        Destroy(deleteMe);
    }
}
