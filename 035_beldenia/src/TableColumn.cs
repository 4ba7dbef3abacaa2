/*
 * Holds one table cell's background Image and TextMeshPro text in public fields for other scripts
 * to set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TableColumn : MonoBehaviour
{

    public Image hintergrund;
    public TextMeshProUGUI text;
}
