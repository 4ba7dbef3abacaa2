/*
 * On enable, deactivates its own GameObject when no object tagged "RENDABEXVoiceManager" is found.
 */
using UnityEngine;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXToggleAudioButton : MonoBehaviour
	{
		private void OnEnable()
		{
			if (GameObject.FindGameObjectWithTag("RENDABEXVoiceManager") == null)
			{
				gameObject.SetActive(false);
			}
		}
	}
}
