/*
 * Holds one info row's inspector-assigned text fields, into which the info dialog writes a
 * metadata key and its value.
 */
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerUI
{
    public class InfoItem : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text InfoTypeTextObject;

        [SerializeField]
        private TMP_Text InfoValueTextObject;

        public TMP_Text InfoTypeTMP { get => InfoTypeTextObject; }

        public TMP_Text InfoValueTMP { get => InfoValueTextObject; }
    }
}
