/*
 * Names the two axis modes the flexible grid layout chooses between: Width and Heigth.
 */
namespace RENDABEX.i4MEETING.UI.Common
{
    public enum FitType
    {
        Width = 0,
        Heigth = 1,
    }
}
