/*
 * Reads command-line options at startup and applies them to the network manager, the transport,
 * logging and the websocket client, then starts the Mirror server when the server option is given.
 * Awake applies the development and no-secure flags at once and starts startDelayed. That
 * coroutine waits one frame, sets noSSL on the network manager singleton, waits two more seconds
 * and then applies the remaining options. Every option is written before the final server block
 * reads it, so a server start sees the port, meeting ID, server ID and frame rate already in
 * place.
 */
using Mirror.SimpleWeb;
using System.Collections;
using System;
using UnityEngine;
using RENDABEX.i4MEETING.Utility;
using RENDABEX.i4MEETING.Log;
using RENDABEX.i4MEETING.Network.Core;
using Mirror;

namespace RENDABEX.i4MEETING.Network.Server
{
    public class ServerSwitch : MonoBehaviour
    {
        [SerializeField]
        private RENDABEXNetworkManager manager = null;
        [SerializeField]
        private VPCServiceClient webSocketManager = null;
        [SerializeField]
        int FrameRate = 30;

        private GameObject RewiredManager;

        private bool StartServer;
        void Awake()
        {
            // Each option group has its own try/catch, so an exception while reading it is logged
            // and the rest of Awake, including the coroutine start, still runs.
            try
            {
                if (CommandLine.Instance.TryGet_DevelopmentVersion(out bool isDevVersion))
                {
                    if (manager != null) manager.isDevelopmentVersion = isDevVersion;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }


            try
            {
                if (CommandLine.Instance.TryGet_NoSecure(out bool noSecure))
                {
                    if (noSecure)
                    {
                        // This only changes the chooser's start value; the server path at the end
                        // also calls setSecure(false) whether or not this flag was given.
                        if (manager != null) manager.GetComponent<RENDABEXWebSocketSecureChooser>().startValue = false;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            // StartCoroutine runs startDelayed up to its first yield right away; RewiredManager is
            // looked up next, well before the coroutine's server block reads it.
            StartCoroutine(startDelayed());

            RewiredManager = GameObject.FindGameObjectWithTag("RewiredInputManager");
        }

        IEnumerator startDelayed()
        {
            // Waiting one frame gives other scene objects time to initialise before
            // RENDABEXSingelton is read; the null check still covers the case where it is absent.
            yield return null;


            if (CommandLine.Instance.TryGet_NoSSL(out bool noSSL))
            {
                if (RENDABEXNetworkManager.RENDABEXSingelton != null)
                {
                    RENDABEXNetworkManager.RENDABEXSingelton.noSSL = noSSL;
                }
            }




            yield return new WaitForSeconds(2);

            //Possible Options

            //Log
            Debug.unityLogger.filterLogType = LogType.Log;
            #region logging

            try
            {
                if (CommandLine.Instance.TryGet_LogFile(out string logfile))
                {
                    Debug.Log($"have Logfile");
                    if (RENDABEXLoggingManager.singleton != null)
                    {
                        Debug.Log($"SET new logfile: {logfile}");
                        RENDABEXLoggingManager.singleton.InitLog(logfile);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"Can not set logfile: {e.Message}");
            }

            if (CommandLine.Instance.TryGet_LogLevel(out string loglevel))
            {
                Debug.Log($"Set LogLevel : {loglevel}");

                // A level that is not an integer is logged but leaves _logLevel unchanged.
                if (int.TryParse(loglevel, out int LogLevel) && RENDABEXLoggingManager.singleton != null)
                {
                    RENDABEXLoggingManager.singleton._logLevel = LogLevel;
                }
            }
            #endregion

            #region Network

            //Local Port
            if (CommandLine.Instance.TryGet_MirrorPort(out string port))
            {
                if (manager != null)
                {
                    Debug.Log($"Set Port To: {port}");
                    // Non-numeric values, or values outside 0 to 65535 such as "70000", fail
                    // TryParse, and the transport keeps its configured port; the cast requires the
                    // transport to be a SimpleWebTransport.
                    if (UInt16.TryParse(port, out ushort u_port))
                    {
                        ((SimpleWebTransport)manager.Transport).port = u_port;
                        Debug.Log($"New Port : {u_port}");
                    }
                }
            }

            // Meeting ID
            if (CommandLine.Instance.TryGet_MeetingID(out string MeetingID))
            {
                if (manager != null)
                {
                    // Both the meeting and server IDs pass through RemoveSpecialCharacters before
                    // the network manager stores them.
                    manager.MeetingID = MeetingID.RemoveSpecialCharacters();
                }
            }

            //Server ID
            if (CommandLine.Instance.TryGet_ServerID(out string ServerID))
            {
                if (manager != null)
                {
                    manager.ServerID = ServerID.RemoveSpecialCharacters();
                }
            }
            #endregion

            #region Websocket
            if (CommandLine.Instance.TryGet_DomainName(out string domainName))
            {
                if (webSocketManager != null)
                {
                    webSocketManager.DomainName = domainName;
                }
            }

            if (CommandLine.Instance.TryGet_WebSocketServer(out string wsServer))
            {
                Debug.Log($"ChangeWebSocketServerName to: {wsServer}");
                if (webSocketManager != null)
                {
                    webSocketManager.WebsocketServer = wsServer;
                }
            }


            #endregion

            #region startOptions
            if (CommandLine.Instance.TryGet_Server(out bool Server))
            {
                StartServer = Server;
            }
            if (CommandLine.Instance.TryGet_FrameRate(out int frameRate))
            {
                FrameRate = frameRate;
            }

            CommandLine.Instance.TryGet_NoDebugServer(out _);

            if (CommandLine.Instance.TryGet_Batchmode(out bool Batchmode))
            {
                // Batch mode lowers the frame rate to 5, but when the server also starts, the
                // FrameRate assignment further down replaces it, e.g. with 30 by default.
                if (Batchmode)
                {
                    Application.targetFrameRate = 5;
                }
            }

            #endregion

            #region option controller

            // Nothing in this block runs unless the server option parsed as true and a manager is
            // assigned; otherwise the options above are only stored.
            if ((StartServer) && (manager != null))
            {
                if (RewiredManager != null)
                {
                    RewiredManager.SetActive(false);
                }

                // enable crash output
                RENDABEXDiagnostic.EnableCrashReports();

                // server dont have physics!
                Physics.autoSimulation = false;

                //Change target Framrate 
                Application.targetFrameRate = FrameRate;
                Debug.Log($"Server Tick Rate set to: {Application.targetFrameRate.ToString()} Hz.");

                //Disable Secure ws and deaktivate certificates
                manager.GetComponent<RENDABEXWebSocketSecureChooser>().setSecure(false);

                Debug.Log($"Start MirrorServer");
                // Secure websockets are switched off and the tick rate is set before StartServer,
                // so the transport begins listening with these settings.
                manager.StartServer();
            }

            #endregion
        }

    }
}
