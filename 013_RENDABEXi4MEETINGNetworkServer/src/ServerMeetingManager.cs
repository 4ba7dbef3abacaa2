/*
 * Creates and removes per-meeting manager objects on the server, keeping at most one registered
 * object per manager type and meeting ID. Each public Add or Remove method binds one manager type
 * to its prefab field and forwards to the generic AddManager or RemoveManager. AddManager
 * instantiates the prefab, writes the meeting ID into it, spawns it through Mirror and registers
 * its component in ManagerService<T> under that ID. RemoveManager looks the component up there,
 * destroys its object across the network and drops the entry, so removal finds only what addition
 * registered.
 */
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.Network.Manager;
using RENDABEX.i4MEETING.Utility;
using Mirror;
using UnityEngine;

namespace RENDABEX.i4MEETING.Network.Server
{
    public class ServerMeetingManager : RENDABEXSingleton<ServerMeetingManager>
    {
        [SerializeField]
        GameObject TeleportManagerPrefab;
        [SerializeField]
        GameObject PositionManagerPrefab;
        [SerializeField]
        GameObject AnnotationManagerPrefab;
        [SerializeField]
        GameObject ChatManagerPrefab;
        [SerializeField]
        GameObject MeetingVoiceManagerPrefab;
        [SerializeField]
        GameObject HighlightManagerPrefab;
        [SerializeField]
        GameObject PlayerNameManagerPrefab;
        [SerializeField]
        GameObject NetworkMessageDialogManagerPrefab;



        /// <summary>
        /// Each Add method pairs a manager type with its own prefab field. If that field is
        /// unassigned, the call only logs a warning and spawns nothing.
        /// </summary>
        public void AddTeleportManager(string MeetingID)
        {
            AddManager<RENDABEXNetworkTeleportManager>(MeetingID, TeleportManagerPrefab);
        }

        public void AddPositionManager(string MeetingID)
        {
            AddManager<RENDABEXSpawnPositionManager>(MeetingID, PositionManagerPrefab);
        }

        public void AddAnnotationManager(string MeetingID)
        {
            AddManager<RENDABEXAnnotationsSyncManager>(MeetingID, AnnotationManagerPrefab);
        }

        public void AddChatManager(string MeetingID)
        {
            AddManager<RENDABEXNetworkChat>(MeetingID, ChatManagerPrefab);
        }

        public void AddMeetingVoiceManager(string MeetingID)
        {
            AddManager<RENDABEXNetworkVoiceManager>(MeetingID, MeetingVoiceManagerPrefab);
        }
        public void AddHighlightManager(string MeetingID)
        {
            AddManager<RENDABEXHighligthStructsManager>(MeetingID, HighlightManagerPrefab);
        }

        public void AddPlayerNameManager(string MeetingID)
        {
            AddManager<PlayerNameManager>(MeetingID, PlayerNameManagerPrefab);
        }
        public void AddNetworkMessageDialogManager(string MeetingID)
        {
            AddManager<RENDABEXNetworkMessageDialogManager>(MeetingID, NetworkMessageDialogManagerPrefab);
        }



        /// <summary>
        /// Each Remove method targets the same type that its Add counterpart registered, so the
        /// object is found by type and meeting ID alone.
        /// </summary>
        public void RemoveTeleportManager(string MeetingID)
        {
            RemoveManager<RENDABEXNetworkTeleportManager>(MeetingID);
        }

        public void RemovePositionManager(string MeetingID)
        {
            RemoveManager<RENDABEXSpawnPositionManager>(MeetingID);
        }
        public void RemoveAnnotationManager(string MeetingID)
        {
            RemoveManager<RENDABEXAnnotationsSyncManager>(MeetingID);
        }

        public void RemoveChatManager(string MeetingID)
        {
            RemoveManager<RENDABEXNetworkChat>(MeetingID);
        }

        public void RemoveMeetingVoiceManager(string MeetingID)
        {
            RemoveManager<RENDABEXNetworkVoiceManager>(MeetingID);
        }
        public void RemoveHighlightManager(string MeetingID)
        {
            RemoveManager<RENDABEXHighligthStructsManager>(MeetingID);
        }

        public void RemovePlayerNameManager(string MeetingID)
        {
            RemoveManager<PlayerNameManager>(MeetingID);
        }
        public void RemoveNetworkMessageDialogManager(string MeetingID)
        {
            RemoveManager<RENDABEXNetworkMessageDialogManager>(MeetingID);
        }



        void AddManager<T>(string MeetingID, GameObject ManagerPrefab) where T : MeetingManager
        {
            if (ManagerPrefab == null)
            {
                Debug.LogWarning($"{typeof(T)} Prefab is missing!");
                return;
            }

            // check if already existing
            if (ManagerService<T>.TryGetManager(MeetingID, out T currentManager))
            {
                Debug.Log($"Manager of type {typeof(T)} AlreadyExist");
                return;
            }


            GameObject GO = Instantiate(ManagerPrefab);
            // The meeting ID is written to the NetworkTeam before NetworkServer.Spawn, so the
            // value is already set when the object is spawned; prefabs without a NetworkTeam are
            // spawned with no team ID.
            if (GO.TryGetComponent<NetworkTeam>(out NetworkTeam team))
            {
                team.setTeamID = MeetingID;
            }
            NetworkServer.Spawn(GO);

            // Only a T component found on the spawned object gets registered; if the prefab lacks
            // one, the object stays spawned but TryGetManager will not find it for this meeting.
            if (GO.TryGetComponent<T>(out T Manager))
            {
                ManagerService<T>.RegisterManager(MeetingID, Manager);
            }


        }

        void RemoveManager<T>(string MeetingID)
            where T : MeetingManager
        {

            // NetworkServer.Destroy removes the object on the server and its spawned copies on the
            // clients.
            if (ManagerService<T>.TryGetManager(MeetingID, out T Manager))
            {
                NetworkServer.Destroy(Manager.gameObject);
            }


            // The entry is unregistered whether or not a manager was found, so calling Remove
            // twice, or for an unknown meeting, only repeats this call.
            ManagerService<T>.UnregiserManager(MeetingID);

        }
    }
}
