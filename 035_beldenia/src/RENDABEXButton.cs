/*
 * Button subclass whose pointer enter and pointer down handlers just call the base Button, plus a
 * DeleteMe method that destroys whatever GameObject is assigned to deleteMe.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RENDABEXButton : Button
{
    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
    }

    public GameObject deleteMe;
    public bool init = false;
    public void DeleteMe() {
        Destroy(deleteMe);
    }
}
