/*
 * Holds one row's references: an action label, plus a set button and an alternate set button, each
 * with its own text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RENDABEXButtonRow : MonoBehaviour
{
    // Public fields.
    public TextMeshProUGUI ActionName;
    public Button ActionSetButton;
    public TextMeshProUGUI ActionSetText;
    public Button ActionSetAltButton;
    public TextMeshProUGUI ActionSetAltText;
}
