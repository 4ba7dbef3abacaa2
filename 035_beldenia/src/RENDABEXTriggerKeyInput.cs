/*
 * Makes a GameObject act as one virtual keyboard key. KeyInput sends the key's current label to
 * RENDABEXKeyInputEvents. When uppercaseOption is set, each onKeyboardShift event flips the label
 * between lower and upper case. The label comes from the first child Text and is first read in
 * Start.
 */
using TMPro;
using RENDABEX.i4MEETING.Utility;
using UnityEngine;
using UnityEngine.UI;


	/// <summary>
	/// Attach this component to a GameObject to make it behave like a key of a virutal keyboard.
	/// </summary>
	public class RENDABEXTriggerKeyInput : MonoBehaviour
	{


        /// <summary>
        /// isUpper starts true and Start calls TriggerShift once, so a key with uppercaseOption
        /// begins in lower case: "A" shows as "a", and the next shift turns it back into "A".
        /// </summary>
        private bool isUpper = true;
	    private string text;

		[SerializeField]
		private bool uppercaseOption;

		void Start()
		{
		    text = GetComponentInChildren<Text>().text;
            TriggerShift();
		}

        void OnEnable()
        {
            // OnEnable runs before Start, so the key is subscribed before its label is read.
            RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onKeyboardShift += TriggerShift;
        }

        void OnDisable()
        {
            RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.onKeyboardShift -= TriggerShift;
        }
   

        public void KeyInput()
        {
            RENDABEXSingleton<RENDABEXKeyInputEvents>.Instance.KeyboardPressedKey(text);
            
            Debug.Log(text + " Location: RENDABEXTriggerKeyInput.cs");
        }

        void TriggerShift()
	    {
	        if (!uppercaseOption)
	            return;

            Text textComp = GetComponentInChildren<Text>();
            if (isUpper)
            {
                isUpper = false;
                textComp.text = textComp.text.ToLower();
            }
            else
            {
                isUpper = true;
                textComp.text = textComp.text.ToUpper();
            }
            // Keeps the text that is sent equal to the label the user sees.
            text = textComp.text;
        }
  
    }
