namespace RENDABEX.I4.UI.Dialogs
{
  /// <summary>
  /// Whether a dialog is modal or default. NODE is the modal layout under the name the OK,
  /// OK/Cancel and button-list dialogs use, Normal the default one; MEDIUM and CHOOSE_ROOM keep
  /// the template's own layout.
  /// </summary>
  public enum RENDABEXDialogType
  {
    MODAL,
    DEFAULT,
    MEDIUM,
    CHOOSE_ROOM,
    NODE = MODAL,
    Normal = DEFAULT
  }

  /// <summary>
  /// Whether a dialog is shown as UI or in VR.
  /// </summary>
  public enum RENDABEXDialogDisplayType
  {
    UI,
    VR
  }
}
