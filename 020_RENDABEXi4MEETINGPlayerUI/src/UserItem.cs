using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RENDABEX.i4MEETING.PlayerUI
{
    /// <summary>
    /// This is linked to the prefab UserItem.</br>
    ///</summary>
    public class UserItem : MonoBehaviour
    {
        [SerializeField]
        private Image UserIconOnButton;

        [SerializeField]
        private Button UserButton;

        [SerializeField]
        private TMP_Text UserNameTextObject;

        /// <summary>
        /// a visual item the tell other users if a Call All Players request is in progress
        /// </summary>
        [SerializeField]
        private Image UserCallAllPlayersRequestSymbol;

        /// <summary>
        /// the sprite  when the user is waiting for new question
        /// </summary>

        [SerializeField]
        private Sprite WaitingImage;
        /// <summary>
        /// the sprite the the user has clicked ok button
        /// </summary>
        [SerializeField]
        private Sprite AcceptImage;
        /// <summary>
        /// the sprite the the user has clicked no button
        /// </summary>
        [SerializeField]
        private Sprite RejectImage;

        /// <summary>
        /// Provide the reference of </br>
        /// Image: UserIconOnButton
        /// </summary>
        public Image UserIcon
        {
            get
            {
                return UserIconOnButton;
            }
        }

        /// <summary>
        /// Provide the reference of </br>
        /// Button: UserButton
        /// </summary>
        public Button button
        {
            get
            {
                return UserButton;
            }
        }

        /// <summary>
        /// Provide the reference of </br>
        /// TMP_Text: UserNameTextObject
        /// </summary>
        public TMP_Text UserNameTMP
        {
            get
            {
                return UserNameTextObject;
            }
        }

        /// <summary>
        /// Hides the marker but keeps whichever sprite was last set; Waiting, Accept and Reject
        /// always assign a sprite before enabling it again.
        /// </summary>
        public void Nothing()
        {
            UserCallAllPlayersRequestSymbol.enabled = false;
        }

        public void Waiting()
        {
            UserCallAllPlayersRequestSymbol.sprite = WaitingImage;
            UserCallAllPlayersRequestSymbol.enabled = true;
        }

        public void Accept()
        {
            UserCallAllPlayersRequestSymbol.sprite = AcceptImage;
            UserCallAllPlayersRequestSymbol.enabled = true;
        }

        public void Reject()
        {
            UserCallAllPlayersRequestSymbol.sprite = RejectImage;
            UserCallAllPlayersRequestSymbol.enabled = true;
        }

        /// <summary>
        /// A negative mipmap bias makes the GPU sample sharper mip levels, so the small markers
        /// stay crisp when drawn scaled down.
        /// </summary>
        private void Start()
        {
            // Any unassigned sprite throws here and aborts the remaining assignments, so only the
            // lines before the failing one take effect; the error is logged, not rethrown.
            try
            {
                // The bias is set on the texture shared by the sprite, so it also applies to every
                // other use of that texture.
                RejectImage.texture.mipMapBias = -1;
                AcceptImage.texture.mipMapBias = -1;
                WaitingImage.texture.mipMapBias = -1;
            }
            catch (System.Exception e)
            {
                Debug.LogError("Can not set mipMapBias: " + e.Message);
            }
        }
    }
}
