// Stand-in for the networking library Mirror's ready-made components used by the project:
// NetworkTeam (the meeting an object belongs to, synced to the clients; TeamInterestManagement
// sends the object only to its team's clients) and NetworkAnimator.
using UnityEngine;

namespace Mirror
{
    [DisallowMultipleComponent]
    public class NetworkTeam : NetworkBehaviour
    {
        [SyncVar] public string teamId = string.Empty;

        /// <summary>Shown to every client whatever its team (TeamInterestManagement).</summary>
        public bool forceShown;

        /// <summary>The project's name for setting teamId.</summary>
        public string setTeamID
        {
            get => teamId;
            set => teamId = value;
        }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;

        /// <summary>Sets the trigger on the animator (the animation state itself is not sent).</summary>
        public void SetTrigger(string triggerName) => animator?.SetTrigger(triggerName);
    }
}
