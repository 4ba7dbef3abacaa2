/*
 * Holds the icon Image and extra objects for one radial menu entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXImageReference : MonoBehaviour {

    public Image image;
    public GameObject[] other;
}
