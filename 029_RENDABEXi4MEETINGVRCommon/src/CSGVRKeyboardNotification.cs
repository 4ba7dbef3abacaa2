using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.VR.Base;
using TMPro;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.XR;


namespace RENDABEX.i4MEETING.VR.Common
{
    /// <summary>
    /// Shows a hint prefab after an input field for ten seconds when it is selected.
    /// </summary>
    public class CSGVRKeyboardNotification : MonoBehaviour
    {
        [SerializeField] private GameObject[] _inputField;
        [SerializeField] private GameObject _prefap;

        GameObject _tmp;
        // Start is called before the first frame update
        void Start()
        {
            foreach (GameObject x in _inputField)
            {
                // Captures the field text at select time; SelectEvent does not use it.
                x.GetComponent<TMP_InputField>().onSelect.AddListener(delegate { SelectEvent(x.GetComponent<TMP_InputField>().text); });
            }
        }

        private void SelectEvent(string text)
        {
            // Only the selected field gets a hint, placed right after the field's parent.
            foreach (GameObject x in _inputField)
            {
                    if (EventSystem.current == null || x != EventSystem.current.currentSelectedGameObject)
                        continue;
                    _tmp = Instantiate(_prefap, x.transform.parent.parent);
                    _tmp.transform.SetSiblingIndex(x.transform.parent.GetSiblingIndex() + 1);
                    StartCoroutine(DestroyMe(_tmp));
            }
        }

        IEnumerator DestroyMe(GameObject game)
        {
            // Each hint is removed after 10 seconds, even if the field is still selected.
            yield return new WaitForSeconds(10);
            Destroy(game);
        }
    }
}
