/*
 * Holds inspector lists of objects to hide and of avatar images paired with replacement sprites,
 * plus a special-avatar object; Start destroys this component's game object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuarerexOptionsMenuManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> ObjectsToHide = null;

    [System.Serializable]
    public struct AvatarImage
    {
        public Image OldImage;
        public Sprite NewImage;
    }

    [SerializeField]
    private List<AvatarImage> AvatarImages = null;

    [SerializeField]
    private GameObject SpecialAvatar = null;

    private void Start()
    {
        Destroy(this.gameObject);
    }
}
