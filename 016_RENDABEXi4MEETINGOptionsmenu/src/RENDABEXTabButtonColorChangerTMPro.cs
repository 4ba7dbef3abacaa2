/*
 * On the same GameObject, sets the TextMeshPro text to the pressed colour when given true and to
 * the normal colour when given false, as a toggle's bool event would pass; without a
 * TextMeshProUGUI nothing happens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXTabButtonColorChangerTMPro : MonoBehaviour
	{
		[SerializeField]
		private Color NormalColor = Color.white;

		[SerializeField]
		private Color PressedColor = Color.black;
		
		public void SetColor(bool value)
		{
			if (value)
			{
				var button = GetComponent<TextMeshProUGUI>();
				if (button != null)
				{
					button.color = PressedColor;
				}
			}
			else
			{
				var button = GetComponent<TextMeshProUGUI>();
				if (button != null)
				{
					button.color = NormalColor;
				}
			}
		}
	}
}
