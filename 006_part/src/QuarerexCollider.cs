/*
 * Tags a collider as belonging to a player and exposes that player's controller and
 * CharacterController, found on parent objects in Awake, so trigger zones can test for the local
 * player and switch fly mode; missing components are only logged.
 */
using RENDABEX.i4MEETING.Network.Player;
using UnityEngine;

public class QuarerexCollider : MonoBehaviour
{
    public CharacterController characterController { get; set; }
    public RENDABEXPlayerController rendaBexPlayerController { get; set; }
    public bool isFlyMode { get; set; }

    void Awake()
    {
        rendaBexPlayerController = GetComponentInParent<RENDABEXPlayerController>();
        characterController = GetComponentInParent<CharacterController>();

        if (rendaBexPlayerController == null)
        {
            Debug.LogError("Can not find Player Component!");
        }
        if (characterController == null)
        {
            Debug.LogError("Can not find characterController Component!");
        }
    }
}
