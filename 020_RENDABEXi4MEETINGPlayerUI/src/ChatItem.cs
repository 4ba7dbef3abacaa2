/*
 * Holds the three inspector-assigned text components of one chat entry: user name, send time and
 * message. It exposes them read-only, so other code can fill in their text.
 */
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.PlayerUI
{
    public class ChatItem: MonoBehaviour
    {
        [SerializeField]
        private TMP_Text UserNameTextObject;

        [SerializeField]
        private TMP_Text SendTimeTextObject;

        [SerializeField]
        private TMP_Text ChatMessageTextObject;

        public TMP_Text UsernameTMP
        {
            get { return UserNameTextObject; }
        }

        public TMP_Text SendTimeTMP
        {
            get { return SendTimeTextObject; }
        }

        public TMP_Text ChatMessageTMP
        {
            get { return ChatMessageTextObject; }
        }
    }
}
