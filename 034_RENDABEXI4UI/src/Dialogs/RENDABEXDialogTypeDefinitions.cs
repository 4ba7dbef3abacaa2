namespace RENDABEX.I4.UI.Dialogs
{
  /// <summary>
  /// Whether a dialog is modal or default.
  /// </summary>
  public enum RENDABEXDialogType
  {
    MODAL,
    DEFAULT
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
