/*
 * Connects the character picker UI to RENDABEXCharacterEvents. A model pick forwards its index. A
 * colour pick reads the chosen swatch's colour, tints the preview images and sends the colour's
 * red, green and blue. SetCurrentCharacter and SetCurrentColor only mirror existing state in the
 * UI, and they log an error instead of throwing.
 */
using System;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	public class RENDABEXTriggerCharacterEvents : MonoBehaviour
	{
		[SerializeField]
		private GameObject content;
		[SerializeField]
		private GameObject colorContent;
		[SerializeField]
		private TMPro.TMP_InputField playerNameInputField;

		private Color charcolor;

		//Pickerfunction für Player Namen
		public void TriggerNameChange()
		{
		}

		public void TriggerCharacterChange(int i)
		{
			RENDABEXCharacterEvents.ChangeCharModel(i);
		}

		public void TriggerCharColor(int i)
		{
			// Swatch i is child i of colorContent and must carry an Image, otherwise this line
			// throws.
			charcolor = colorContent.transform.GetChild(i).GetComponent<Image>().color;
			for (int k = 0; k < content.transform.childCount; k++)
			{
				Image[] images = content.transform.GetChild(k).gameObject.GetComponentsInChildren<Image>();
				foreach (var image in images)
				{
					// Only images on a GameObject named exactly "Image" are tinted; other images
					// keep their colour.
					if (image.gameObject.name == "Image")
					{
						image.color = charcolor;
					}
				}
			}
			// Alpha is not passed on, only the three colour channels.
			RENDABEXCharacterEvents.ChangeCharColor(charcolor.r, charcolor.g, charcolor.b);
		}

		public void SetCurrentCharacter(int i)
		{
			try
			{
				// An index out of range or a missing Toggle throws, and the exception is caught
				// and logged. Setting isOn may raise the toggle's own change event.
				content.transform.GetChild(i).GetComponent<Toggle>().isOn = true;
			}
			catch (Exception e)
			{
				Debug.LogError("Could not set current Character: " + e.Message);
			}
		}

		public void SetCurrentColor(Color color)
		{
			try
			{
				for (int k = 0; k < content.transform.childCount; k++)
				{
					Image[] images = content.transform.GetChild(k).gameObject.GetComponentsInChildren<Image>();
					foreach (var image in images)
					{
						if (image.gameObject.name == "Image")
						{
							image.color = color;
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Could not set current character color: "+e.Message);
			}
		}
	}
}
