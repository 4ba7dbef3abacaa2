using System;
using RENDABEX.i4MEETING.RadialMenu;
using UnityEngine;

#region Old radial menu elements

/// <summary>
/// One entry of the old radial menu (RENDABEXTriggerRadial.radialElements): its name, what it does,
/// how it is shown, its icon and, for a toggle, whether it is on.
/// </summary>
public struct RENDABEXRadialElement
{
    public string Re_Name;
    public RENDABEXRadialElementFunktion Re_Methode;
    public RENDABEXRadialButtonType Re_Type;
    public RENDABEXImageKategories Re_ImageKategorie;
    public bool Re_Toggled;
}

/// <summary>
/// A toggle joins the menu's toggle group, a button runs once, a spacer only fills a slot.
/// </summary>
public enum RENDABEXRadialButtonType
{
    Toggle,
    Button,
    Spacer
}

/// <summary>
/// The icon an entry shows, looked up in RENDABEXTriggerRadial.Images.
/// </summary>
public enum RENDABEXImageKategories
{
    laserPointer,
    overview,
    move,
    home
}

/// <summary>
/// An icon of the old radial menu, set in the inspector.
/// </summary>
[Serializable]
public class RENDABEXIconImages
{
    public RENDABEXImageKategories I_Kategories;
    public Sprite I_Sprite;
}

#endregion
