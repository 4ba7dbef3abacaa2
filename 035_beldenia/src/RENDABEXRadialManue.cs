/*
 * Lays out one UI object per shared radial entry on a circle around this object and highlights the
 * entry the view stick points at each frame. On release it applies that entry, or it only closes.
 * The entries live in RENDABEXTriggerRadial's list, and buttonList, hoveredIndex and that list all
 * share the same index. triggerEvent treats toggle-group child i as list entry i. Both ways of
 * closing notify RENDABEX_RadialEvents and destroy the menu object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using RENDABEX.i4MEETING.RadialMenu;
using RENDABEX.i4MEETING.Utility;
using beldenia.XR_MediaAnnotations;

/// <summary>
/// Builds the radial menu from RENDABEXTriggerRadial's element list and runs the chosen entry when
/// the select button is released.
/// </summary>
public class RENDABEXRadialManue : MonoBehaviour
{
    /// <summary>
    /// Distance from this object's position to each entry's centre.
    /// </summary>
    [SerializeField] private int radius = 160;
    private Player player;

    /// <summary>
    /// 99 means nothing has been hovered yet, and triggerEvent does nothing while it holds that
    /// value.
    /// </summary>
    private int hoveredIndex = 99;

    [SerializeField] private GameObject radialPanel;
    [SerializeField] private GameObject radialPfeil;
    [SerializeField] private ToggleGroup toggleGroup;
    [SerializeField] private GameObject radialElement;
    [SerializeField] private GameObject radialSpacer;
    /// <summary>
    /// Cleared and refilled during layout with one instance per handled entry, so index i matches
    /// radialElements[i].
    /// </summary>
    [SerializeField] private List<GameObject> buttonList;
    [SerializeField] private Color defaultColor;
    [SerializeField] private Color darkDefaultColor;
    [SerializeField] private Color mouseOverColor;
    [SerializeField] private Color activeColor;
    [SerializeField] private GameObject CursorPrefab;
    
    private RectTransform cursorImage;
    GameObject cursorObject;

    private RENDABEXRadialElement element;
    private GameObject hoveredButton;

    private void Start()
    {
        RENDABEXSingleton<RENDABEX_RadialEvents>.Instance.RadialManueEnter();

        player = ReInput.players.GetPlayer(0);
        radialPanel.transform.position = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        ButtonsPositionieren();
    }

    private void OnDisable()
    {
        if (cursorObject != null)
        {
            Destroy(cursorObject);
        }
    }

    /// <summary>
    /// Entry i sits at angle i/count of a full turn, clockwise from the top, using sin for x and
    /// cos for y. With 4 entries this puts them at top, right, bottom and left.
    /// </summary>
    private void ButtonsPositionieren()
    {
        buttonList.Clear();
        for (int i = 0; i < RENDABEXTriggerRadial.Instance.radialElements.Count; i++)
        {
            element = RENDABEXTriggerRadial.Instance.radialElements[i];
            float angle;
            switch (element.Re_Type)
            {
                case RENDABEXRadialButtonType.Spacer:
                    // Spacers are parented to this object and not to the toggle group, so toggle
                    // exclusivity never involves them.
                    buttonList.Add(Instantiate(radialSpacer, transform));
                break;
                case RENDABEXRadialButtonType.Button:
                    buttonList.Add(Instantiate(radialElement, transform));
                    // With no graphic and its extra objects hidden, a plain button shows no
                    // checked state, only its icon.
                    buttonList[buttonList.Count - 1].GetComponent<Toggle>().graphic = null;
                    foreach (GameObject other in buttonList[buttonList.Count - 1].GetComponent<RENDABEXImageReference>().other) {
                        other.SetActive(false);
                    }
                break;
                case RENDABEXRadialButtonType.Toggle:
                    // Joining the ToggleGroup lets at most one toggle entry be on at a time.
                    buttonList.Add(Instantiate(radialElement, toggleGroup.transform));
                    buttonList[buttonList.Count - 1].GetComponent<Toggle>().group = toggleGroup;
                break;
            }

            buttonList[buttonList.Count - 1].name = element.Re_Name;
            buttonList[buttonList.Count - 1].GetComponent<RENDABEXImageReference>().image.sprite = RENDABEXTriggerRadial.Instance.GetImage(element.Re_ImageKategorie);

            if (RENDABEXTriggerRadial.Instance.radialElements[i].Re_Type == RENDABEXRadialButtonType.Toggle)
            {
                // A stored on-state is set on the toggle itself, and a toggle that is off is shown
                // dimmed in darkDefaultColor.
                if (RENDABEXTriggerRadial.Instance.radialElements[i].Re_Toggled)
                    toggleGroup.transform.GetChild(i).GetComponent<Toggle>().isOn = RENDABEXTriggerRadial.Instance.radialElements[i].Re_Toggled;
                else
                    buttonList[i].GetComponent<RENDABEXImageReference>().image.color = darkDefaultColor;
            }
            else if (RENDABEXTriggerRadial.Instance.radialElements[i].Re_Type == RENDABEXRadialButtonType.Button)
            {
                buttonList[i].GetComponent<RENDABEXImageReference>().image.color = defaultColor;
            }

            angle = i * Mathf.PI * 2 / RENDABEXTriggerRadial.Instance.radialElements.Count;

            if (RENDABEXTriggerRadial.Instance.radialElements[i].Re_Type == RENDABEXRadialButtonType.Spacer)
            {
                // The negated angle turns each spacer clockwise in step with its place on the
                // circle.
                buttonList[i].transform.Rotate(Vector3.forward, (angle * Mathf.Rad2Deg) * -1f);
            }

            buttonList[i].transform.position = new Vector3(Mathf.Sin(angle) * radius + transform.position.x, Mathf.Cos(angle) * radius + transform.position.y, 0f);
        }
    }

    private Vector2 _myInput;
    private void Update()
    {
        // The highlight is updated before the release check, so a release applies the entry the
        // stick points at in that same frame.
        getButton();

        // A SELECT release or a left-mouse release applies the entry and then closes. A RADIALMENU
        // release closes without applying.
        if (player.GetButtonUp("SELECT") || Input.GetMouseButtonUp(0))
        {
            triggerEvent();
            RENDABEXSingleton<RENDABEX_RadialEvents>.Instance.radialManueClose();
            StopCoroutine(ResetCursor());
            Destroy(gameObject);
        }

        if (player.GetButtonUp("RADIALMENU"))
        {
            RENDABEXSingleton<RENDABEX_RadialEvents>.Instance.radialManueClose();
            StopCoroutine(ResetCursor());
            Destroy(gameObject);
        }
    }

    

    /// <summary>
    /// Korrektur des Crosshairs.
    /// Muss sein weil das Crossshair für „Restricted Navigation mit dem Mainpoint gekoppelt“ ist. Der Mainpoint kollidiert mit der Kabseines Mikrofons
    /// aber die Kabel sind dicker als die Achse des Mainpoints bzw. des Crossshairs, was bedeutet, wenn die Kabel nicht angezeigt werden, und das Crosshair als Cursor genutzt wird erwischt man mit dem Cursor nicht die dünnere/schmalere Kabelage.
    /// </summary>
    /// <returns></returns>
    IEnumerator ResetCursor()
    {
        var mode = Cursor.lockState;
        yield return new WaitForEndOfFrame();
        Cursor.lockState = CursorLockMode.Locked;
        yield return new WaitForEndOfFrame();
        Cursor.lockState = mode;
    }

    /// <summary>
    /// Turns the view-stick direction into an entry index, measured clockwise from up and shifted
    /// by half a slot so that each entry owns the sector centred on it.
    /// </summary>
    private void getButton()
    {
        _myInput.x = Input.GetAxis("HorizontalView");
        _myInput.y = Input.GetAxis("VerticalView");

        // Dead zone: with both axes inside ±0.15, the previous highlight and hoveredIndex are
        // kept.
        if (_myInput.x > -0.15f && _myInput.x < 0.15f && _myInput.y > -0.15f && _myInput.y < 0.15f)
            return;


        float a = Mathf.Atan2(_myInput.x, _myInput.y * -1) * Mathf.Rad2Deg;
        a -= 180f + (180f / buttonList.Count);
        a *= -1;

        // Puts the previous entry back to the resting colour of its type, the same colour the
        // layout gave it.
        if (hoveredButton && hoveredIndex != 99)
        {
            if (RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Type == RENDABEXRadialButtonType.Toggle)
                hoveredButton.GetComponent<RENDABEXImageReference>().image.color = darkDefaultColor;
            if (RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Type == RENDABEXRadialButtonType.Button)
                hoveredButton.GetComponent<RENDABEXImageReference>().image.color = defaultColor;
        }

        // Example with 4 entries: the stick at x=1, y=0 gives atan2 = 90, so a = -(90 - 180 - 45)
        // = 135, and 135/90 truncates to index 1, the right entry. At x=0, y=1 the result is a =
        // 45 and index 0, the top entry.
        hoveredIndex = (int)((a % 360) / (360f / buttonList.Count));
        
        // Spacers are never highlighted or stored as hovered, but hoveredIndex still points at them.
        if(RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Type != RENDABEXRadialButtonType.Spacer)
        {
            hoveredButton = buttonList[hoveredIndex];
            hoveredButton.GetComponent<RENDABEXImageReference>().image.color = mouseOverColor;
        }
        
    }

    /// <summary>
    /// Treats the position as the centre. A 100x50 rect at lossyScale 2, centred at (400,300),
    /// gives a 200x100 Rect starting at (300,250).
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
        Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
        return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }

    /// <summary>
    /// Flips the hovered toggle and copies every toggle's isOn back into the shared list. A toggle
    /// entry then sets currentMode and raises CurrenModeChanged. A backToSpawn button instead ports
    /// the player to visit point 1.
    /// </summary>
    private void triggerEvent()
    {
        if (hoveredIndex != 99)
        {
            if (hoveredIndex < toggleGroup.transform.childCount)
                toggleGroup.transform.GetChild(hoveredIndex).GetComponent<Toggle>().isOn = !toggleGroup.transform.GetChild(hoveredIndex).GetComponent<Toggle>().isOn;

            for (int i = 0; i < toggleGroup.transform.childCount; i++)
            {
                // The element is copied, changed and stored back, so the change reaches the list
                // even if the element is a value type.
                var temp = RENDABEXTriggerRadial.Instance.radialElements[i];
                temp.Re_Toggled = toggleGroup.transform.GetChild(i).GetComponent<Toggle>().isOn;
                RENDABEXTriggerRadial.Instance.radialElements[i] = temp;
            }
        }  
        else
        {
            return;
        }

        if(RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Type == RENDABEXRadialButtonType.Toggle)
        {
            if (RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Toggled)
            {
                // Each listed method sets the mode of the same name; any other method leaves
                // currentMode unchanged before the change event fires.
                switch (RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Methode)
                {
                    case RENDABEXRadialElementFunktion.highlight:
                        RENDABEXTriggerRadial.Instance.currentMode = RENDABEXRadialElementFunktion.highlight;
                        break;
                    case RENDABEXRadialElementFunktion.information:
                        RENDABEXTriggerRadial.Instance.currentMode = RENDABEXRadialElementFunktion.information;
                        break;
                    case RENDABEXRadialElementFunktion.laserPointer:
                        RENDABEXTriggerRadial.Instance.currentMode = RENDABEXRadialElementFunktion.laserPointer;
                        break;
                    case RENDABEXRadialElementFunktion.empty:
                        RENDABEXTriggerRadial.Instance.currentMode = RENDABEXRadialElementFunktion.empty;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // A toggle that has just been switched off clears the mode.
                RENDABEXTriggerRadial.Instance.currentMode = RENDABEXRadialElementFunktion.empty;
            }
            RENDABEXTriggerRadial.Instance.CurrenModeChanged();
        }
        else if (RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Type == RENDABEXRadialButtonType.Button)
        {
            if(RENDABEXTriggerRadial.Instance.radialElements[hoveredIndex].Re_Methode == RENDABEXRadialElementFunktion.backToSpawn)
                RENDABEXSingleton<RENDABEX_RadialEvents>.Instance.PortToVisitpoint(1);
        }
    }
}
