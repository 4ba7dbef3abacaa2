/*
 * Holds the radial menu setup, reachable through the static Instance. It keeps the element list,
 * the selected function and the sprite for each image category. Awake adds four elements: three
 * toggles, with only the laser pointer toggled on, and a backToSpawn button. Start makes
 * laserPointer the current mode. The floor's Renderer is shown or hidden on onTriggerGroundEvent.
 * Assigning currentMode raises nothing; only CurrenModeChanged invokes OnCurrentModeChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDABEX.i4MEETING.PlayerEvents;
using RENDABEX.i4MEETING.RadialMenu;
using UnityEngine;
using UnityEngine.UI;

public class RENDABEXTriggerRadial : MonoBehaviour
{

    /// <summary>
    /// Each Awake overwrites Instance, so with several objects the one that woke last is used.
    /// </summary>
    public static RENDABEXTriggerRadial Instance;
    public Action OnCurrentModeChanged;

    [SerializeField] public RENDABEXIconImages[] Images;

    #region Inspector
    Renderer ren;
    [SerializeField]
    GameObject floor;

    

    #endregion


    public void CurrenModeChanged()
    {
        OnCurrentModeChanged?.Invoke();
    }

    /// <summary>
    /// Stays empty until Start sets laserPointer.
    /// </summary>
    [SerializeField] public RENDABEXRadialElementFunktion currentMode = RENDABEXRadialElementFunktion.empty;
 
    public List<RENDABEXRadialElement> radialElements = new List<RENDABEXRadialElement>();
    

    private void Awake()
    {

        Instance = this;

        
        // The elements keep this insertion order in the list. b04 is a Button and sets no
        // Re_Toggled.
        radialElements.Add(new RENDABEXRadialElement()
        {
            Re_Name = "b01",
            Re_Methode = RENDABEXRadialElementFunktion.laserPointer,
            Re_Type = RENDABEXRadialButtonType.Toggle,
            Re_ImageKategorie = RENDABEXImageKategories.laserPointer,
            Re_Toggled = true,
        });
        radialElements.Add(new RENDABEXRadialElement()
        {
            Re_Name = "b02",
            Re_Methode = RENDABEXRadialElementFunktion.highlight,
            Re_Type = RENDABEXRadialButtonType.Toggle,
            Re_ImageKategorie = RENDABEXImageKategories.overview,
            Re_Toggled = false,
        });
        radialElements.Add(new RENDABEXRadialElement()
        {
            Re_Name = "b03",
            Re_Methode = RENDABEXRadialElementFunktion.information,
            Re_Type = RENDABEXRadialButtonType.Toggle,
            Re_ImageKategorie = RENDABEXImageKategories.move,
            Re_Toggled = false,
        });
        radialElements.Add(new RENDABEXRadialElement()
        {
            Re_Name = "b04",
            Re_Methode = RENDABEXRadialElementFunktion.backToSpawn,
            Re_Type = RENDABEXRadialButtonType.Button,
            Re_ImageKategorie = RENDABEXImageKategories.home,
        });
        

    }

    public Sprite GetImage(RENDABEXImageKategories category)
    {
        try
        {
            // If no entry matches or Images is empty or null, the thrown exception is logged and
            // null is returned. With duplicate categories, the first entry in array order wins.
            return Images.First(item => item.I_Kategories == category).I_Sprite;
        }
        catch (Exception e)
        {
            Debug.Log(e);
            return null;
        }
    }


    void Start()
    {
        ren = floor.GetComponent<Renderer>();
        RENDABEXTriggerRadial.Instance.currentMode = RENDABEXRadialElementFunktion.laserPointer;
    }
    void OnEnable()
    {
        RENDABEXRadialEvents.onTriggerGroundEvent += FloorToggle;
    }

    void OnDisable()
    {
        RENDABEXRadialEvents.onTriggerGroundEvent -= FloorToggle;
    }
    void FloorToggle(bool state)
    {
        // Only the renderer changes; the floor GameObject itself stays active.
        ren.enabled = state;
    }


}
