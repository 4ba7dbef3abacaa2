/*
 * Keeps the text of the TMP_InputField on this object in upper case while Use is set, converting
 * the existing text on enable and every edit after that.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_InputField))]
public class PrireToIDUpperCaser : MonoBehaviour
{
	[Header("If set it makes the Text input to Uppercase")]
    public bool Use;
	TMP_InputField InputField;
	
	void OnEnable()
	{
		if(!Use)
			return;

        InputField = GetComponent<TMP_InputField>();
        InputField.onValueChanged.AddListener(MakeUpperCase);
		InputField.text = InputField.text.ToUpper();
	}
	
	void OnDisable()
	{
        // InputField stays null when Use was false at enable, so nothing is removed then.
        if(InputField)
		    InputField.onValueChanged.RemoveListener(MakeUpperCase);
	}
	
	internal void MakeUpperCase(string input)
	{
		InputField.text = input.ToUpper();
	}
}
