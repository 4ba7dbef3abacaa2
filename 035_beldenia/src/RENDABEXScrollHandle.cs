/*
 * Selectable that only passes pointer enter and exit on to the base behaviour; the scrollBar field
 * is not read here.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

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
