/*
 * Forwards model picks to RENDABEXCharacterEvents by index. A colour pick takes the colour of the
 * chosen swatch, applies it to the preview images and sends its red, green and blue. The two
 * SetCurrent methods only update the UI to show the present model or colour, and they catch and
 * log any error.
 */
using System;
using RENDABEX.i4MEETING.PlayerEvents;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.i4MEETING.Optionsmenu
{
	/// <summary>
	/// Same behaviour as RENDABEXTriggerCharacterEvents, but with a legacy InputField.
	/// </summary>
	public class RENDABEXTriggerCharacterEventsTMPro : MonoBehaviour
	{
		[SerializeField]
		private GameObject content;
		[SerializeField]
		private GameObject colorContent;
		[SerializeField]
		private InputField playerNameInputField;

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
			// Child i of colorContent must exist and carry an Image, or this throws.
			charcolor = colorContent.transform.GetChild(i).GetComponent<Image>().color;
			for (int k = 0; k < content.transform.childCount; k++)
			{
				Image[] images = content.transform.GetChild(k).gameObject.GetComponentsInChildren<Image>();
				foreach (var image in images)
				{
					// The GameObject name must be exactly "Image" for a picture to take the
					// colour.
					if (image.gameObject.name == "Image")
					{
						image.color = charcolor;
					}
				}
			}
			// Only red, green and blue are sent; alpha is dropped.
			RENDABEXCharacterEvents.ChangeCharColor(charcolor.r, charcolor.g, charcolor.b);
		}

		public void SetCurrentCharacter(int i)
		{
			try
			{
				// Turning the toggle on may raise its change event; a bad index is caught below.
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
				// Tints the preview images without raising any character event.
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
