/*
 * Keeps one static registry of meeting managers per manager type T, keyed by meeting ID. Callers
 * register a manager when it starts, look it up with TryGetManager and unregister it when it
 * stops. Every method uppercases the ID first, so "abc" and "ABC" name the same entry. Because the
 * class is generic and static, each closed type such as
 * ManagerService<RENDABEXNetworkVoiceManager> has its own separate dictionary.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Manager {

    public static class ManagerService<T> where T : MeetingManager {
        /// <summary>
        /// Shared by every caller of the same T; keys are always stored uppercased.
        /// </summary>
        private static Dictionary<string, T> managers = new Dictionary<string, T>();

        public static void RegisterManager(string MeetingID, T Manager) {
            MeetingID = MeetingID?.ToUpper();
            // A duplicate ID keeps the first manager and only logs a warning; the second manager
            // is not stored.
            if (!managers.ContainsKey(MeetingID)) {
                managers.Add(MeetingID, Manager);
            }
            else {
                Debug.LogWarning($"Manager from type '{typeof(T)}' with ID '{MeetingID}' already exist");
            }
        }

        public static void UnregiserManager(string MeetingID) {
            MeetingID = MeetingID?.ToUpper();
            // Removing an ID that was never registered does nothing.
            if (managers.ContainsKey(MeetingID)) {
                managers.Remove(MeetingID);
            }
        }

        public static void ClearManagers() {
            managers.Clear();
        }

        public static bool TryGetManager(string MeetingID, out T Manager) {
            MeetingID = MeetingID?.ToUpper();
            if (managers.ContainsKey(MeetingID)) {
                Manager = managers[MeetingID];
                return true;
            }
            else {
                // The out parameter is set to null on a miss so callers can test it as well as the
                // return value.
                Manager = null;
                return false;
            }
        }
    }
}
