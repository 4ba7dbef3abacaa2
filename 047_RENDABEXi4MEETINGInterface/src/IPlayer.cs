using UnityEngine;

namespace RENDABEX.i4MEETING.Interface
{
    /// <summary>
    /// A player in a meeting, local or remote, as the HUD, the options, the voice and the
    /// server see it.
    /// </summary>
    public interface IPlayer
    {
        string PlayerName { get; }

        int PlayerConnectionID { get; }

        uint PlayerUnetID { get; }

        string PlayerMeetingID { get; }

        Color PlayerSkinColor { get; }

        bool IsPresenter { get; }

        bool PlayerIsLocalPlayer { get; }

        float PlayerSpeed { get; set; }

        bool PlayerIsGrounded { get; }

        bool PlayerDoublejumped { get; }

        bool PlayerIsRunning { get; }

        float PlayerVertivalMove { get; }

        float PlayerHorizontalMove { get; }

        Vector3 PlayerHeadRotationEuler { get; }
    }
}
