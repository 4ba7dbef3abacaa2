/*
 * References for one binding row: its action label, plus the main and alternate buttons and their
 * texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXButtonRow : MonoBehaviour
{

    public TextMeshProUGUI ActionName;
    public Button ActionSetButton;
    public TextMeshProUGUI ActionSetText;
    public Button ActionSetAltButton;
    public TextMeshProUGUI ActionSetAltText;
}
