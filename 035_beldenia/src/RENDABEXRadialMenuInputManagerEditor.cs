/*
 * An empty component marked to run in edit mode, with no fields or behavior.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RENDABEXRadialMenuInputManagerEditor : MonoBehaviour
{
}
