/*
 * Colors a dialog's background, separators, buttons, texts, input fields, progress bars and
 * toggles from the palette of an assigned RENDABEXStyle. All of this happens once, in Awake. Later
 * changes to Style or to the lists take effect only when the component wakes again. Groups are
 * styled in field order, so stopping early leaves the later groups with their previous colors.
 */
using RENDABEX.I4.UI.Style;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RENDABEX.I4.UI.Dialogs.Style
{
  /// <summary>
  /// Makes Awake also run in edit mode, so the editor shows the styled colors.
  /// </summary>
  [ExecuteInEditMode]
  public class RENDABEXDialogStyleRuntimeHandler : MonoBehaviour
  {
    [Header("RENDABEX Stylesheet")]
    public RENDABEXStyle Style;

    [Header("Layoutelements to style")]
    public Image Background;

    public Image[] Separators;

    [Header("Objects to style")]
    public Button[] TitleBarButtons;
    public Button[] Buttons;
    public TMP_Text[] Texts;
    public TMP_InputField[] InputFields;
    public Image[] ProgressBars;
    public Toggle[] ToggleButtons;

    private void Awake()
    {
      // With no style assigned, nothing is colored; Unity's overloaded bool check also treats a
      // destroyed asset as missing.
      if (!Style)
      {
        Debug.Log("Apply a " + typeof(RENDABEXStyle).Name + "! When not doing that it is hard to generalize the Styling within the whole " + typeof(RENDABEXDialogBase).Namespace);
        return;
      }

      if (Background)
      {
        Background.color = Style.Dark;
      }

      foreach (Image sep in Separators)
      {
        // A null separator ends Awake here, so the buttons, texts, inputs, bars and toggles keep
        // their current colors.
        if (!sep)
        {
          Debug.Log("Don't leave the Lists with " + typeof(Image).Name + " in " + name);
          return;
        }

        sep.color = Style.AppBase;
      }

      //titleBar buttons
      foreach (Button btn in TitleBarButtons)
      {
        if (!btn)
        {
          Debug.Log("Don't leave the Lists with " + typeof(Button).Name + " emtpy in " + name + "!");
          continue;
        }

        // ColorBlock is a struct, so the copy is edited and then assigned back to take effect.
        ColorBlock colors = btn.colors;
        colors.normalColor = Style.AppBase;
        colors.highlightedColor = Style.Hover;
        colors.pressedColor = Style.AppBase;
        // The disabled state is the base color at half alpha; for example, an opaque AppBase
        // becomes 50% transparent.
        colors.disabledColor = new Color(Style.AppBase.r, Style.AppBase.g, Style.AppBase.b, 0.5f);
        btn.colors = colors;
      }

      foreach (Button btn in Buttons)
      {
        // In both button lists, null entries are logged and skipped, and styling goes on to the
        // next entry.
        if (!btn)
        {
          Debug.Log("Don't leave the Lists with " + typeof(Button).Name + " emtpy in " + name + "!");
          continue;
        }

        ColorBlock colors = btn.colors;
        colors.normalColor = Style.MiddleLight;
        colors.highlightedColor = Style.Hover;
        colors.pressedColor = Style.AppBase;
        colors.disabledColor = new Color(Style.MiddleLight.r, Style.MiddleLight.g, Style.MiddleLight.b, 0.5f);
        btn.colors = colors;
      }

      foreach (TMP_Text txt in Texts)
      {
        if (!txt)
        {
          Debug.Log("Don't leave the Lists with " + typeof(TMP_Text).Name + " in " + name);
          return;
        }

        txt.color = Style.Light;
      }

      foreach (TMP_InputField input in InputFields)
      {
        if (!input)
        {
          Debug.Log("Don't leave the Lists with " + typeof(TMP_InputField).Name + " in " + name);
          return;
        }

        // Each part of the input is optional; only the target graphic, text component and
        // placeholder that are assigned get recolored.
        if (input.targetGraphic)
        {
          input.targetGraphic.color = Style.MiddleLight;
        }

        if (input.textComponent)
        {
          input.textComponent.color = Style.Light;
        }

        if (input.placeholder)
        {
          // The placeholder uses the text color at half alpha so it reads as a hint.
          input.placeholder.color = new Color(Style.Light.r, Style.Light.g, Style.Light.b, 0.5f);
        }
      }

      foreach (Image bar in ProgressBars)
      {
        if (!bar)
        {
          Debug.Log("Don't leave the Lists with " + typeof(Image).Name + " in " + name);
          return;
        }

        bar.color = Style.AppBase;
      }

      foreach (Toggle btn in ToggleButtons)
      {
        if (!btn)
        {
          Debug.Log("Don't leave the Lists with " + typeof(Toggle).Name + " in " + name);
          return;
        }

        ColorBlock colors = btn.colors;
        colors.normalColor = Style.MiddleDark;
        colors.highlightedColor = Style.Hover;
        colors.pressedColor = Style.MiddleDark;
        // Disabled toggles take MiddleLight at half alpha, not their MiddleDark normal color.
        colors.disabledColor = new Color(Style.MiddleLight.r, Style.MiddleLight.g, Style.MiddleLight.b, 0.5f);
        btn.colors = colors;

        // The toggle's graphic, shown while it is on, gets the AppBase accent color.
        btn.graphic.color = Style.AppBase;
      }
    }
  }
}
