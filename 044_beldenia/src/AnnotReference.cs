using Mirror;
using UnityEngine;

/// <summary>
/// It is a struct that define the information needed to display a xr annot element.
/// </summary>
[System.Serializable]
public struct AnnotReference {
    /// <summary>
    /// Url of the images
    /// </summary>
    public string urlRefernce;
    /// <summary>
    /// Url of the press button img if needed
    /// </summary>
    public string urlButtonImg;
    /// <summary>
    /// the img Texture. 
    /// </summary>
    public Texture2D ImgTexture;
    /// <summary>
    /// Label of the reference
    /// </summary>
    public string labelReference;
    /// <summary>
    /// Url of the preview
    /// </summary>
    public string previewReference;
}
