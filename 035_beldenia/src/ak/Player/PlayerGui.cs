/*
 * Shares player names across a Mirror network session. A client's button sends its typed name to
 * the server as a command. The server broadcasts the name in a client RPC, so every client stores
 * it in its own id-to-name dictionary, shows it on the name tag and hides the input panel.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ak.Player
{
    public class PlayerGui : NetworkBehaviour
    {
        [SerializeField]
        private Text nameTagtext;
        [SerializeField]
        private Text nameInputtext;

        [SerializeField]
        private GameObject inputPanel;

        private string playerName;
        private Dictionary<int, string> playerNameDict; // player id, player nae

        private void Start()
        {

            inputPanel.SetActive(true);
            playerNameDict = new Dictionary<int, string>();
        }

        public void NameButtonFunction()
        {
            int id = NetworkClient.connection.connectionId;
            string name = nameInputtext.text;
            Cmd_SendName(id, name);
        }

        [Command]
        private void Cmd_SendName(int userid, string username)
        {
            // The server keys the name by the sending connection's id; the userid argument is not
            // used.
            Rpc_SetNameToDictionary(connectionToClient.connectionId, username);
        }

        [ClientRpc]
        private void Rpc_SetNameToDictionary(int id, string name)
        {
            // Only the first name received for an id is stored and shown; later names for that id
            // are ignored.
            if (!playerNameDict.ContainsKey(id))
            {
                playerNameDict.Add(id, name);
                SetPlayerTag(id);
            }
            // debug
            foreach (var item in playerNameDict)
            {
                Debug.Log("Dictionary Eintraege " + item.Value);
            }
        }

        [ClientRpc]
        private void Rpc_RemoveFromDictionary(int id)
        {
            if (playerNameDict.ContainsKey(id))
                playerNameDict.Remove(id);
        }

        public string GetPlayerName(int id)
        {
            // Throws KeyNotFoundException for an id whose name has not arrived yet.
            return playerNameDict[id];
        }

        //Set tag
        public void SetPlayerTag(int id)
        {
            // Every call writes to the one nameTagtext, so the last id set is the one shown.
            nameTagtext.text = playerNameDict[id];
            inputPanel.SetActive(false);
        }
    }
}
