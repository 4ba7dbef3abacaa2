/*
 * Holds one visit-point row's inspector-assigned button and name text; the visit-point dialog sets
 * the name and replaces the button's click listeners.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.PlayerUI
{
    public class PoiItem : MonoBehaviour
    {
        [SerializeField]
        private Button UserButton;
        [SerializeField]
        private TMP_Text POINameTextObject;

        public Button button { get => UserButton; }
        public TMP_Text POINameTMP { get => POINameTextObject; }
    }
}
