/*
 * Exposes a fly-mode flag plus character and player-controller references to trigger handlers.
 */
using UnityEngine;

public class QuarerexCollider : MonoBehaviour
{
    [HideInInspector]
    public bool isFlyMode;

    public CharacterController characterController;

    public RENDABEXPlayerController rendaBexPlayerController;

}
