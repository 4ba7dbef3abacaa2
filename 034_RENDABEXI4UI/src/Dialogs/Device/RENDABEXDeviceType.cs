/*
 * Device kinds a dialog can target: tablet, phone or standalone.
 */
namespace RENDABEX.I4.UI.Dialogs.Device
{
  public enum RENDABEXDeviceType
  {
    TABLET,
    PHONE,
    STANDALONE
  }
}
