using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Player
{
    /// <summary>
    /// The user's avatar: holds the player's character models and shows the one the user chose
    /// (PlayerPrefs "CharacterGender", changed through RENDABEXCharacterEvents.ChangeCharModel).
    /// The choice is synced, so every copy of the player shows the same model.
    /// </summary>
    public class RENDABEXChangeMyCharacter : NetworkBehaviour
    {
        #region Fields

        [SerializeField] private GameObject[] charmodel = new GameObject[0];

        [SyncVar(hook = nameof(CharModelChanged))]
        private int charModelIndex;

        #endregion

        /// <summary>
        /// The models themselves, not a copy: a model put into a slot is the one shown for that
        /// choice.
        /// </summary>
        public GameObject[] CharmodelGet()
        {
            return charmodel;
        }

        #region Mirror Callbacks

        public override void OnStartClient()
        {
            base.OnStartClient();
            ShowCharModel(charModelIndex);
        }

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();
            CmdSetCharModel(PlayerPrefs.GetInt("CharacterGender", 0));
            RENDABEXCharacterEvents.OnChangeCharModel += ChangeCharModel;
            RENDABEXCharacterEvents.OnReloadModel += ReloadModel;
        }

        public override void OnStopLocalPlayer()
        {
            base.OnStopLocalPlayer();
            RENDABEXCharacterEvents.OnChangeCharModel -= ChangeCharModel;
            RENDABEXCharacterEvents.OnReloadModel -= ReloadModel;
        }

        #endregion

        private void ChangeCharModel(int index)
        {
            CmdSetCharModel(index);
        }

        /// <summary>After a factory reset: the saved (default) model again.</summary>
        private void ReloadModel()
        {
            CmdSetCharModel(PlayerPrefs.GetInt("CharacterGender", 0));
        }

        [Command]
        private void CmdSetCharModel(int index)
        {
            charModelIndex = index;
        }

        private void CharModelChanged(int oldValue, int newValue)
        {
            ShowCharModel(newValue);
        }

        private void ShowCharModel(int index)
        {
            for (int i = 0; i < charmodel.Length; i++)
            {
                if (charmodel[i] != null)
                {
                    charmodel[i].SetActive(i == index);
                }
            }
        }
    }
}
