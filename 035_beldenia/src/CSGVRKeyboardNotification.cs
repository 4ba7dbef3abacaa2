/*
 * Shows a temporary notice next to any assigned TMP input field when it gets selected. Start
 * subscribes SelectEvent to each field's onSelect. The handler finds the field the EventSystem
 * currently has selected and places a copy of the prefab beside it. A coroutine destroys each copy
 * ten seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CSGVRKeyboardNotification : MonoBehaviour
{
    [SerializeField] 
    private GameObject[] _inputField;
    [SerializeField] 
    private GameObject _prefap;
    private GameObject _tmp;
    
    void Start()
    {
        foreach (var VARIABLE in _inputField)
        {
            VARIABLE.GetComponent<TMP_InputField>().onSelect.AddListener(SelectEvent);
        }
    }

    private void SelectEvent(string text)
    {
        foreach (var VARIABLE in _inputField)
        {
            // The onSelect argument is the field's text, not the field, so the selected field is
            // found by comparing each field against the EventSystem's current selection.
            if (EventSystem.current == null || VARIABLE != EventSystem.current.currentSelectedGameObject)
                continue;
            // The copy goes into the field's grandparent, one index after the field's parent
            // (parent at sibling index 2 puts it at 3). Every selection spawns a new copy with its
            // own timer.
            _tmp = Instantiate(_prefap, VARIABLE.transform.parent.parent);
            _tmp.transform.SetSiblingIndex(VARIABLE.transform.parent.GetSiblingIndex() + 1);
            StartCoroutine(DestroyMe(_tmp));
        }
    }

    IEnumerator DestroyMe(GameObject game)
    {
        yield return new WaitForSeconds(10f);
        Destroy(game);
    }
}
