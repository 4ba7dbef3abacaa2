/*
 * Base class for per-meeting network behaviours that takes the meeting ID from the NetworkTeam
 * component on the same object and turns it into a log prefix.
 */
using Mirror;

namespace RENDABEX.i4MEETING.Network.Manager {

    public class MeetingManager : NetworkBehaviour {

        public string ManagerMeetingID() {
            // Without a NetworkTeam component the ID is the empty string.
            if (TryGetComponent(out NetworkTeam networkTeam)) {
                return networkTeam.teamId;
            }

            return "";
        }

        public string LoggingTag {
            get {
                var tag = ManagerMeetingID();
                if (!string.IsNullOrEmpty(tag)) {
                    // For a team "ABC" this yields "ABC ", so subclasses can append their own
                    // label straight after it.
                    return tag + " ";
                }

                return "";
            }
        }
    }
}
