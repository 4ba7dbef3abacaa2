/*
 * Holds a public array of avatar sprites for other components to read.
 */
using UnityEngine;

public class RENDABEXAvatarSprites : MonoBehaviour
{
    public Sprite[] AvatarSprites;
}
