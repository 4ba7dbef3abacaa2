/*
 * On enable, loads the saved "PlayerName" into the input. While enabled, it passes every edit to
 * ShowMyName without saving it. setNewPlayerName saves the name to PlayerPrefs first and then
 * raises the same event.
 */
using RENDABEX.i4MEETING.PlayerEvents;
using TMPro;
using UnityEngine;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXTriggerShowNameInMenuTMPro : MonoBehaviour
	{
		[SerializeField]
		private TMP_InputField userName;

		private void OnEnable()
		{
			// The text is set before the listener is added, so loading does not raise the event;
			// with no saved name the field is empty.
			userName.text = PlayerPrefs.GetString("PlayerName");
			userName.onValueChanged.AddListener(setNewPlayerNameEvent);
		}

		private void OnDisable()
		{
			userName.onValueChanged.RemoveListener(setNewPlayerNameEvent);
		}

		public void setNewPlayerName(string name)
		{
			PlayerPrefs.SetString("PlayerName", name);
			PlayerPrefs.Save();
			setNewPlayerNameEvent(name);
		}
		
		public void setNewPlayerNameEvent(string name)
		{
			RENDABEXCharacterEvents.ShowMyName(name);
		}
	}
}
