/*
 * Holds the meeting's text chat as a synced message list plus a synced enabled flag, and stores
 * the messages on the server's disk as one JSON file per meeting. On server start, chat is
 * switched on and any stored file is loaded back into the list. Each added message rewrites the
 * whole file, and clearing empties the list and deletes the file. Clients attach to list changes,
 * learn the current enabled state and register the manager under the meeting ID until they stop.
 */
using RENDABEX.i4MEETING.Globals;
using RENDABEX.i4MEETING.Network.Core;
using RENDABEX.i4MEETING.PlayerEvents;
using Mirror;
using Newtonsoft.Json;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace RENDABEX.i4MEETING.Network.Manager
{
    public partial class RENDABEXNetworkChat : MeetingManager
    {
        private string LogTag { get { return LoggingTag + "Chat Manager "; } }
        private readonly SyncList<RENDABEXNetworkChatMessage> ChatMessageList = new SyncList<RENDABEXNetworkChatMessage>();

        /// <summary>
        /// Changed through SetChatEnabled on the server; the hook forwards each new value to the
        /// chat status event.
        /// </summary>
        [SyncVar(hook = nameof(ChatStatusChanged))]
        private bool m_ChatEnabled = true;

        private void ChatStatusChanged(bool oldValue, bool newValue)
        {
            RENDABEXChatSystemEvents.ChatStatusChanged(newValue);
        }

        public override void OnStopServer()
        {
            base.OnStopServer();
            Debug.Log(LogTag + "Stop");
        }

        public override void OnStartServer()
        {
            base.OnStartServer();
            // Chat starts enabled each time the server starts, whatever value was set before.
            SetChatEnabled(true);

            // A missing, unreadable or broken file only logs an error, so the server still starts.
            try
            {
                ReadChatFile();
            }
            catch(Exception ex)
            {
                Debug.LogError(LogTag + "Can not read chat file: " + ex.Message);
            }
            Debug.Log(LogTag + "Start");
        }


        public bool IsChatEnabled
        {
            get { return m_ChatEnabled; }
        }

        [Server]
        public void SetChatEnabled(bool value)
        {
            Debug.Log(LogTag + "Set Chat Enabled: " + value);
            m_ChatEnabled = value;
        }

        public override void OnStartClient()
        {
            base.OnStartClient();

            ChatMessageList.Callback += ChatMessageList_Callback;

            // Raised once here with the current value so listeners know the state at start and not
            // only after later changes.
            RENDABEXChatSystemEvents.ChatStatusChanged(m_ChatEnabled);
            ManagerService<RENDABEXNetworkChat>.RegisterManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID, this);
            Debug.Log(LogTag + "Start");
        }

        public override void OnStopClient()
        {
            base.OnStopClient();

            ChatMessageList.Callback -= ChatMessageList_Callback;

            ManagerService<RENDABEXNetworkChat>.UnregiserManager(RENDABEXNetworkManager.RENDABEXSingelton.MeetingID);
            Debug.Log(LogTag + "Stop");
        }

        /// <summary>
        /// Returns a separate array, so later adds or removes on the synced list do not show in it.
        /// </summary>
        public RENDABEXNetworkChatMessage[] ChatMessages()
        {
            RENDABEXNetworkChatMessage[] array = new RENDABEXNetworkChatMessage[ChatMessageList.Count];
            ChatMessageList.CopyTo(array, 0);
            return array;
        }

        [Server]
        public void CleanTextChat()
        {
            Debug.Log(LogTag + "Clean Text chat");
            if (isServer)
            {
                ChatMessageList.Clear();
            }
            DeleteChatFile();
        }


        /// <summary>
        /// Appends the message and then replaces the chat file with the whole current list, not
        /// just the new entry.
        /// </summary>
        public void AddTextChatMessage(string Username, string Message, long utcTimeStamp)
        {
            ChatMessageList.Add(new RENDABEXNetworkChatMessage()
            {
                Name = Username,
                Message = Message,
                UtcTimeStamp = utcTimeStamp
            });
            WirteChatFile();
        }

        #region File Helper Handling

        private string ChatFile
        {
            // Example: with meeting ID 7 the path is persistentDataPath + /chat/7.chat, one file
            // per meeting.
            get { return Application.persistentDataPath + "/chat/" + ManagerMeetingID() + ".chat"; }
        }

        private string ChatMessagesToJsonString()
        {
            RENDABEXNetworkChatMessage[] array = new RENDABEXNetworkChatMessage[ChatMessageList.Count];
            ChatMessageList.CopyTo(array, 0);

            return JsonConvert.SerializeObject(array);
        }

        private void WirteChatFile()
        {
            try
            {
                // Creates the chat folder if it is missing, since WriteAllText needs it to exist.
                // Errors are logged, not thrown, so a failed write does not undo the added
                // message.
                Directory.CreateDirectory(Path.GetDirectoryName(ChatFile));
                File.WriteAllText(ChatFile, ChatMessagesToJsonString());
            }
            catch(Exception ex)
            {
                Debug.LogError(LogTag + "Can not write Chat file : " + ex.Message);
            }
        }

        private void DeleteChatFile()
        {
            if (File.Exists(ChatFile))
            {
                File.Delete(ChatFile);
            }
        }
        private void ReadChatFile()
        {
            if (File.Exists(ChatFile))
            {
                string json = File.ReadAllText(ChatFile);
                RENDABEXNetworkChatMessage[] messages = null;
                try
                {
                     messages = JsonConvert.DeserializeObject<RENDABEXNetworkChatMessage[]>(json);
                }
                catch(Exception ex)
                {
                    Debug.LogError("Error at convert json : " + ex.Message);
                }

                // messages stays null when deserialization threw or when the JSON was the literal
                // null; either way nothing is added.
                if(messages == null)
                {
                    Debug.LogError("Can not convert chat Message json");
                    return;
                }

                // Appended to whatever the list already holds; the list is not cleared first.
                foreach(RENDABEXNetworkChatMessage chatMsg in messages)
                {
                    ChatMessageList.Add(chatMsg);
                }
            }
        }

        #endregion
    }
}
