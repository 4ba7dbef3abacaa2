/*
 * Names four choices: the head, both controllers, or the left or right controller alone.
 */
namespace RENDABEX.i4MEETING.VR.Base
{
    public enum SolverType
    {
        Head,
        BothController,
        LeftController,
        RightController,
    }
}
