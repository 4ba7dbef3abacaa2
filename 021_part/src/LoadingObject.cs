/*
 * Exposes, read-only, the fill image and name label assigned in the Inspector to one progress row,
 * so the dialog can drive them.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingObject : MonoBehaviour
{
    [SerializeField]
    private Image FillImageObject;
    [SerializeField]
    private TMP_Text LoadingObjectNameObject;

    public Image FillImage
    {
        get { return FillImageObject; }
    }

    public TMP_Text LoadingObjectName
    {
        get { return LoadingObjectNameObject; }
    }
}
