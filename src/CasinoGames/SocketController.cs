/*
 * Keeps one Socket.IO connection to the game server and turns its incoming events into game
 * actions on Unity's main loop. Socket callbacks only append a SocketResponse to a shared list.
 * HandleSocketResponse runs on a repeating invoke every 0.2 seconds and removes and dispatches one
 * entry per tick, so events are handled in arrival order, at most five per second. Coroutines
 * drive the connection: ConnectSocket polls until the socket opens and then fires a one-shot
 * callback, and WaitForReconnect rebuilds the manager and retries after a disconnect. Outgoing
 * login, join, rejoin and leave requests all go through SendToSocketServer, which drops them while
 * the socket is not open.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BestHTTP.SocketIO3;
using BestHTTP.SocketIO3.Events;
using UnityEngine;
using PlatformSupport.Collections.ObjectModel;
using BestHTTP.JSON;
using LitJson;

namespace CasinoGames
{
    public class SocketController : MonoBehaviour
    {
        #region Variables
        /// <summary>
        /// Queue of received events waiting for HandleSocketResponse; socket callbacks add to the
        /// end and the dispatch loop takes from the front.
        /// </summary>
        List<SocketResponse> socketResponse = new List<SocketResponse>();
        /// <summary>
        /// Set in Awake to the latest instance; other scripts reach the controller through it.
        /// </summary>
        public static SocketController instance;
        SocketManager socketManager;
        //for #Socketio V3
        const float SOCKET_RESPONSE_READ_DELAY = 0.2f;
        /// <summary>
        /// Serialized so the current state shows in the Inspector; this class reads and writes it
        /// only through GetSocketState and SetSocketState.
        /// </summary>
        [SerializeField] SocketState _socketState;
        /// <summary>
        /// Set by the LEAVE_TABLE handler and polled by WaitAndSendLeaveRequest to end its resend
        /// loop early.
        /// </summary>
        bool isLeaveRoomResponseFound;
        /// <summary>
        /// Set by the ConnectToTable callback and cleared after the next ON_RECONNECTED is handled;
        /// its value is passed to InGameManager.OnReconnected.
        /// </summary>
        bool isReconnectingToOldTable;
        /// <summary>
        /// Guards ConnectSocket so StartSocketConnection does not start a second polling coroutine
        /// while one is running.
        /// </summary>
        bool isConnectingToSocket;
        /// <summary>
        /// One-shot callback that OnSocketConnected fires and then clears. A later
        /// StartSocketConnection call replaces it even while a connection is in progress, so only
        /// the latest caller is notified.
        /// </summary>
        Action<bool> socketConnectionCallBackMethod;
        /// <summary>
        /// Guards WaitForReconnect so StartReconnectProcedure starts only one reconnect coroutine
        /// at a time.
        /// </summary>
        bool isPreocedureRunning;
        /// <summary>
        /// Realtime seconds of the last join request, used to drop repeat joins sent within one
        /// second.
        /// </summary>
        double _lastJoinSentRequestTime;

        #endregion Variables

        #region OVERRIDE_FUNCTIONS

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // The internet check loop runs for the controller's whole life. The state stays NULL
            // until Init or a connection sets it.
            StartCoroutine(WaitAndCheckInternetConnection());
            SetSocketState(SocketState.NULL);
        }


        public void PrintMySocketID()
        {
            if(socketManager != null && socketManager.Socket.IsOpen)
            {
                Debug.Log("Socket id = " + socketManager.Socket.Id);
            }
            
        }

        void OnDestroy()
        {
            // Closing the socket and cancelling the dispatch loop stops queued events from being
            // handled after the object is gone.
            DisconnectSocket();
        }
        #endregion OVERRIDE_FUNCTIONS

       
        public SocketState GetSocketState()
        {
            return _socketState;
        }

        public void SetSocketState(SocketState m_socketState)
        {
            _socketState = m_socketState;
        }



        public void Init()
        {
            // The state reads Connecting before the coroutine runs. On connect, the CONNECT
            // handler keeps Connecting on the main menu and sends a rejoin in a game scene.
            SetSocketState(SocketState.Connecting);
            StartSocketConnection();
        }

        public void ConnectToTable()
        {
         
            // Runs once the socket is open. The flag is set in both modes, but only outside manual
            // mode does the reconnect procedure run, and it sends a rejoin for the current room.
            StartSocketConnection((isAlreadyConnected) => 
            {
                isReconnectingToOldTable = true;
                if (!GameManager.instance.GetCurrentRoomData().isManualMode) 
                {
                    StartReconnectProcedure();
                }
            });
        }

        public void StartSocketConnection(Action<bool> callBackMethod = null)
        {
            // The callback is stored before the guard, so a call made while a connection is
            // already running still gets that connection's result.
            socketConnectionCallBackMethod = callBackMethod;
            if (!isConnectingToSocket)
            {
                StartCoroutine(ConnectSocket());
            }
        }

        /// <summary>
        /// Receives true when the socket was already open as ConnectSocket began, and false when it
        /// opened after polling.
        /// </summary>
        public void OnSocketConnected(bool isAlreadyConnected)
        {
            socketConnectionCallBackMethod?.Invoke(isAlreadyConnected);
            socketConnectionCallBackMethod = null;

        }

        /// <summary>
        /// Checks the socket every 0.2 seconds until it opens. The counter gains 0.2 per check, so
        /// a fresh Connect is made after roughly ten failed checks, about two seconds. There is no
        /// attempt limit, so the coroutine ends only when a socket opens.
        /// </summary>
        IEnumerator ConnectSocket()
        {
            isConnectingToSocket = true;
            float counter = 0;
            float waitingTime = SOCKET_RESPONSE_READ_DELAY;
            // Already open: the flag is cleared so later calls can start a new attempt, and the
            // callback is told true.
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                isConnectingToSocket = false;
                OnSocketConnected(true);
                yield break;
            }
            //attempting connection
            Connect();
            yield return new WaitForSeconds(waitingTime);

            //checking if socket manager is successfully connected
            while (socketManager == null || !socketManager.Socket.IsOpen)
            {
                counter += waitingTime;
                yield return new WaitForSeconds(waitingTime);
                if (counter >= 2)
                {
                    //Attempting to Socket Connection again when connecting failed for more than 2 SEC
                    Connect();
                    counter = 0;
                }
            }
            // The callback fires before the guard flag is cleared.
            OnSocketConnected(false);
            isConnectingToSocket = false;
            yield return new WaitForEndOfFrame();
        }

        #region SOCKET_HANDLERS

        /// <summary>
        /// Builds a new SocketManager on every call and closes any previous one, so each retry
        /// starts a fresh handshake with its own listeners.
        /// </summary>
        public void Connect()
        {
            Debug.Log("socket connecting---------------------");
            if (socketManager != null)
            {
                Debug.Log("socket Disconnected---------------------");
                socketManager.Close();
            }
            socketManager = null;

            SocketOptions m_socketOptions = new SocketOptions();
            m_socketOptions.Timeout = TimeSpan.FromSeconds(4);
            // Library reconnection and auto connect are off. Reconnecting is left to ConnectSocket
            // and WaitForReconnect, and the socket opens only at the Open call at the end, after
            // every listener is attached.
            m_socketOptions.Reconnection = false;
            m_socketOptions.AutoConnect = false;            
            m_socketOptions.ReconnectionDelayMax = TimeSpan.FromSeconds(4);
            m_socketOptions.QueryParamsOnlyForHandshake = true;
            // Token, player id and the numeric platform value are sent as query parameters, on the
            // handshake only.
            m_socketOptions.AdditionalQueryParams = new ObservableDictionary<string, string>(new Dictionary<string, string>() {
                { "token", PlayerDataManager.GetPlayerData().token},
                { "playerId", PlayerDataManager.GetPlayerData().playerId},
                { "platform", ((int)Application.platform)+""},
            });

            socketManager = new SocketManager(WebConstants.GetSocketURL(), m_socketOptions);

            // Connect and disconnect are queued like any other event, with empty data and no
            // bracket wrapping.
            socketManager.Socket.On<BestHTTP.SocketIO3.Events.ConnectResponse>(BestHTTP.SocketIO3.SocketIOEventTypes.Connect, m_connectResponse => OnSocketResponseFound(SocketResponseEvents.CONNECT, "",false));
            socketManager.Socket.On(BestHTTP.SocketIO3.SocketIOEventTypes.Disconnect, () => OnSocketResponseFound(SocketResponseEvents.DISCONNECT, "",false));
            socketManager.Socket.On<object>(BestHTTP.SocketIO3.SocketIOEventTypes.Error, (object errorObject) => 
            {
            });

            // isIncludeBrackets decides whether the payload text is wrapped in square brackets
            // before it is queued, so handlers of the wrapped events receive a JSON array.
            ListenToSocket(SocketResponseEvents.TABLE_MESSAGE, isObject: true, isIncludeBrackets: false);
            ListenToSocket(SocketResponseEvents.PLAYER_OBJECT, isObject: true, isIncludeBrackets: false);
            ListenToSocket(SocketResponseEvents.ON_BET_RESPONSE_FOUND, isObject: true, isIncludeBrackets: false);
            ListenToSocket(SocketResponseEvents.ON_RECONNECTED, isObject: true, isIncludeBrackets: true);
            ListenToSocket(SocketResponseEvents.LEAVE_TABLE, isObject: true, isIncludeBrackets: true);
            ListenToSocket(SocketResponseEvents.ON_JOININNING_MESSAGE_FOUND, isObject: true, isIncludeBrackets: true);
            ListenToSocket(SocketResponseEvents.TAKE_BET_RESPONSE, isObject: true, isIncludeBrackets: true);
            ListenToSocket(SocketResponseEvents.UPDATE_EVENT, isObject: true,false);
            ListenToSocket(SocketResponseEvents.LOGIN, isObject: true, isIncludeBrackets: false);
            ListenToSocket(SocketResponseEvents.SUBMIT_BET_NEW, isObject: true, isIncludeBrackets: false);
            ListenToSocket(SocketResponseEvents.CANCEL_BET, isObject: true, isIncludeBrackets: false);

            // The dispatch loop is started once and survives later Connect calls; in this class
            // only DisconnectSocket cancels it.
            if (!IsInvoking(nameof(HandleSocketResponse)))
            {
                InvokeRepeating(nameof(HandleSocketResponse), SOCKET_RESPONSE_READ_DELAY, SOCKET_RESPONSE_READ_DELAY);
            }


            socketManager.Open();
        }

        /// <summary>
        /// Registers a handler under the server event name from WebConstants. With isObject the
        /// payload arrives as an object and is turned into text with JsonUtility.ParseIntoString;
        /// otherwise it is taken as a string. In both cases the text is only queued, not handled
        /// here.
        /// </summary>
        void ListenToSocket(SocketResponseEvents eventName, bool isObject = false, bool isIncludeBrackets = true)
        {
            if (isObject)
            {
                socketManager.Socket.On<object>(WebConstants.GetSocketResponseEvent(eventName), responseText =>
                {
                    string text = JsonUtility.ParseIntoString(responseText);
                    OnSocketResponseFound(eventName, text, isIncludeBrackets);

                });
            }
            else
            {
                // Register on event
                socketManager.Socket.On<string>(WebConstants.GetSocketResponseEvent(eventName), responseText => OnSocketResponseFound(eventName, responseText, isIncludeBrackets));

            }
        }


        /// <summary>
        /// Handles at most one queued event per call, oldest first. The entry is removed before its
        /// handler runs, so a handler that throws does not block the queue.
        /// </summary>
        void HandleSocketResponse()
        {
            if (socketResponse.Count > 0)
            {
                SocketResponse socketResponseObj = socketResponse[0];
                socketResponse.RemoveAt(0);
                switch (socketResponseObj.eventType)
                {
                    case SocketResponseEvents.CONNECT:
                        // Every new connection logs in first. In a game scene outside manual mode
                        // a rejoin for the current room follows; on the main menu the state goes
                        // back to Connecting.
                        SendLoginRequest();

                        if (GameManager.instance.GetCurrentScene() != Scenes.MainMenu)
                        {
                            if (!GameManager.instance.GetCurrentRoomData().isManualMode)
                            {
                                SendReJoinRequest();
                            }


                        }
                        else
                        {
                            SetSocketState(SocketState.Connecting);
                        }
                        break;

                    case SocketResponseEvents.TABLE_MESSAGE:
                        // A table message marks the game as running and hides the connecting
                        // screen before the message is forwarded.
                        SetSocketState(SocketState.Game_Running);

                        if (InGameUiManager.instance != null)
                        {
                            InGameUiManager.instance.ToggleScreen(InGameScreens.Connecting, false);
                        }

                        if (InGameManager.instance)
                        {
                            InGameManager.instance.OnTableMessageFound(socketResponseObj.data);
                        }
                        
                        break;

                    case SocketResponseEvents.DISCONNECT:
                        // Starts the reconnect coroutine unless one is already running.
                        StartReconnectProcedure();
                        break;

                    case SocketResponseEvents.LEAVE_TABLE:
                        isLeaveRoomResponseFound = true;
                        break;

                    case SocketResponseEvents.ON_RECONNECTED:
                        // This payload was wrapped in brackets when queued; it is parsed with
                        // JsonMapper and then checked for success and a message.
                        JsonData reconnectData = JsonMapper.ToObject(socketResponseObj.data);
                        bool isReconnected = JsonUtility.IsSuccess(reconnectData);

                        InGameUiManager.instance.ToggleScreen(InGameScreens.Connecting, false);

                        InGameManager.instance.OnReconnected(isReconnected, JsonUtility.GetMessage(reconnectData), isReconnectingToOldTable);
                        // A failed rejoin falls back to a fresh join request. SendJoiningRequest
                        // may still drop it in manual mode or within a second of the previous
                        // join.
                        if (!isReconnected)
                        {
                            SendJoiningRequest();
                        }
                        isReconnectingToOldTable = false;
                        break;

                    case SocketResponseEvents.PLAYER_OBJECT:
                        if (InGameUiManager.instance != null)
                        {
                            InGameUiManager.instance.ToggleScreen(InGameScreens.Connecting, false);

                            InGameManager.instance.OnPlayerObjectFound(socketResponseObj.data);
                        }
                        break;

                    case SocketResponseEvents.ON_BET_RESPONSE_FOUND:
                        if (InGameManager.instance)
                        {
                            InGameManager.instance.OnBetSubmitResponseFound(socketResponseObj.data);
                        }
                        break;

                    // The update-bet response goes to the same handler as submitBetRes.
                    case SocketResponseEvents.SUBMIT_BET_NEW:
                        if (InGameManager.instance)
                        {
                            InGameManager.instance.OnBetSubmitResponseFound(socketResponseObj.data);
                        }
                        break;

                    case SocketResponseEvents.ON_JOININNING_MESSAGE_FOUND:
                        // Acts only on a join response that contains the re-login text: the client
                        // logs in again and retries the join half a second later.
                        if (socketResponseObj.data.Contains("Please Login again"))
                        {
                            StartCoroutine(WaitAndSendJoinRequest());
                        }
                        break;

                    case SocketResponseEvents.TAKE_BET_RESPONSE:
                        if (InGameManager.instance != null)
                        {
                            InGameManager.instance.OnTakeBetResponseFound(socketResponseObj.data);
                        }
                        break;

                    case SocketResponseEvents.UPDATE_EVENT:
                        if (GameManager.instance != null)
                        {
                            GameManager.instance.OnSocketValueChanged(socketResponseObj.data);                            
                        }
                        break;

                    case SocketResponseEvents.LOGIN:
                        // A failed login logs the player out. On the main menu it shows the login
                        // screen; in a game scene it flags the login screen for startup and loads
                        // the main menu. A successful login in manual mode only hides the
                        // connecting screen.
                        if (!JsonUtility.IsSuccess(JsonUtility.ParseIntoJsonObject(socketResponseObj.data)))
                        {
                            PlayerDataManager.Logout();

                            //logic to reform when in main menu
                            if (MainMenuController.instance != null)
                            {
                                MainMenuController.instance.ToggleScreen(MainMenuScreens.Login, true);
                            }
                            //load main menu if user is not logged in
                            else if (InGameUiManager.instance != null)
                            {
                                GameManager.instance.isShowLoginScreenAtStartup = true;
                                GameManager.instance.LoadScene(Scenes.MainMenu);
                            }
                        }
                        else if (GameManager.instance.GetCurrentRoomData().isManualMode && InGameUiManager.instance != null)
                        {
                            InGameUiManager.instance.ToggleScreen(InGameScreens.Connecting, false);
                        }
                        break;

                    case SocketResponseEvents.CANCEL_BET:
                        // Cancel-bet responses are taken off the queue with no action.
                        break;
                }
            }
        }

        /// <summary>
        /// The join goes out half a second after the login emit, and is skipped if the game scene's
        /// manager no longer exists by then.
        /// </summary>
        IEnumerator WaitAndSendJoinRequest()
        {
            SendLoginRequest();
            yield return new WaitForSeconds(0.5f);
            if (InGameManager.instance)
            {
                SendJoiningRequest();
            }
        }


        #endregion SOCKET_HANDLERS

        #region Socket_Requests

        /// <summary>
        /// Sends the device id and platform name; the player token reaches the server separately
        /// through the handshake query.
        /// </summary>
        public void SendLoginRequest()
        {
             
            var data = new
            {
                deviceId = SystemInfo.deviceUniqueIdentifier,
                platform = Application.platform + ""
            };
            SendToSocketServer(WebConstants.SocketEmits.Login, JsonUtility.ParseIntoString(data));
        }

        public void SendJoiningRequest()
        {
            // Manual mode never sends a join. Otherwise a join within one second of the last is
            // dropped: after a send at 9.5, a call at 10.4 is dropped (0.9 <= 1) and one at 10.6
            // is sent.
            if (GameManager.instance.GetCurrentRoomData().isManualMode) { return; }

            if (Time.realtimeSinceStartupAsDouble - _lastJoinSentRequestTime <= 1)
            {
                return;
            }

            // The time is stamped before sending, so a join that SendToSocketServer drops on a
            // closed socket still blocks joins for the next second.
            _lastJoinSentRequestTime = Time.realtimeSinceStartupAsDouble;

            var data = new
            {
                roomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId + "",
                deviceId = SystemInfo.deviceUniqueIdentifier,
                platform = Application.platform + ""
            };
            SendToSocketServer(WebConstants.SocketEmits.JoinGame, JsonUtility.ParseIntoString(data));
        }


        public void SendReJoinRequest()
        {
            // Unlike a join, a rejoin has no manual-mode or time check. After the emit, the
            // current room's bet limits are copied into BetHandller whether or not the emit went
            // out.
            var data = new
            {
                roomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId + "",
                deviceId = SystemInfo.deviceUniqueIdentifier,
                platform = Application.platform + ""
            };
            SendToSocketServer(WebConstants.SocketEmits.ReJoin, JsonUtility.ParseIntoString(data));
            BetHandller.instance.MAX_BET_ON_SINGLE_NUMBER = GameManager.instance.GetCurrentRoomData().max_bet_on_single_number;
            BetHandller.instance.MAX_BET_ON_OUTER_NUMBER = GameManager.instance.GetCurrentRoomData().max_bet_on_outer_number;
            BetHandller.instance.MIN_BET_ON_OUTER = GameManager.instance.GetCurrentRoomData().min_bet_on_outer;

        }

        /// <summary>
        /// Closes the socket but keeps the queue and the dispatch loop running.
        /// </summary>
        public void DisconnectManual()
        {
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                Debug.LogError("socket Disconnected---------------------");
                socketManager.Close();
            }
        }



        public void StartReconnectProcedure()
        {
            if (!isPreocedureRunning)
            {
                StartCoroutine(WaitForReconnect());
            }
        }

        /// <summary>
        /// If the socket is still open, only a rejoin is sent. Otherwise it rebuilds the manager
        /// and checks once a second for up to ten seconds, calling Connect again at counts 0, 3, 6
        /// and 9 while still closed. Counting the first call, up to five managers are created.
        /// </summary>
        IEnumerator WaitForReconnect()
        {
            isPreocedureRunning = true;
            // Only when InGameUiManager exists is the game scene told about the attempt and the
            // connecting screen shown.
            if (InGameUiManager.instance != null)
            {
                InGameManager.instance.OnReconnectionProcedureStarted();
                InGameUiManager.instance.ToggleScreen(InGameScreens.Connecting, true);
            }

            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                SetSocketState(SocketState.ReConnecting);
                SendReJoinRequest();
                isPreocedureRunning = false;
                yield break;
            }

            SetSocketState(SocketState.ReConnecting);
            // The old manager is closed, so its handlers stop; Connect then builds a new one.
            socketManager?.Close();
            socketManager = null;
            Connect();



            int counter = 0;
            int maxCount = 10;

            int reInitialisationCount = 3;
            while (counter < maxCount)
            {
                yield return new WaitForSeconds(1f);

                if (socketManager.Socket.IsOpen)
                {
                    // Setting the counter to the maximum ends the loop after this pass.
                    counter = maxCount;
                }
                else if ((counter % reInitialisationCount) == 0)
                {
                    Connect();
                }
                counter++;
            }
            // After ten failed checks, a game scene shows a message whose button returns to the
            // main menu. Outside a game scene the coroutine restarts itself at once, with no
            // limit, and exits without clearing the guard flag, which the new run sets again.
            if (!socketManager.Socket.IsOpen)
            {
                if (InGameUiManager.instance != null)
                {
                    InGameUiManager.instance.ToggleScreen(InGameScreens.Connecting, false);
                    InGameUiManager.instance.ShowMessage("ReConnect Attempt failed, please check your network connection", () =>
                    {
                        InGameManager.instance.LoadMainMenu();
                    }, "Ok");
                }
                else
                {
                    StartCoroutine(WaitForReconnect());
                    yield break;
                }
            }

            isPreocedureRunning = false;
        }



        /// <summary>
        /// Discards every queued event without handling it.
        /// </summary>
        public void ClearAllPendingResponse()
        {
            socketResponse.Clear();
        }

        public void SendLeaveMatchRequest(Action<bool> callBack)
        {
            StartCoroutine(WaitAndSendLeaveRequest(callBack));
        }

        /// <summary>
        /// Checks every 0.1 seconds for up to 60 steps, about six seconds, and resends the leave
        /// request at steps 0, 20 and 40. The callback receives whether leaveRoomRes arrived in
        /// that time.
        /// </summary>
        IEnumerator WaitAndSendLeaveRequest(Action<bool> callBack)
        {
            var data = new
            {
                roomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId + "",
                deviceId = SystemInfo.deviceUniqueIdentifier,
                platform = Application.platform + ""
            };
            // Reset before the first send so that a response left from an earlier leave cannot end
            // this wait.
            isLeaveRoomResponseFound = false;
            int leaveWaitStep = 0;
            int maxSteps = 60;
            while (leaveWaitStep < maxSteps)
            {
                if (isLeaveRoomResponseFound) { break; }

                if (leaveWaitStep % 20 == 0)
                {
                    SendToSocketServer(WebConstants.SocketEmits.LeaveTable, JsonUtility.ParseIntoString(data));
                }
                if (isLeaveRoomResponseFound) { break; }
                yield return new WaitForSeconds(0.1f);
                leaveWaitStep++;
            }


            //exit leave table when server not responded more than count count
            callBack?.Invoke(isLeaveRoomResponseFound);
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Sends one leave request for the given room and does not wait for a response.
        /// </summary>
        public void CloseOldRunningMatch(string roomId)
        {
            var data = new
            {
                roomId = roomId + "",
                deviceId = SystemInfo.deviceUniqueIdentifier,
                platform = Application.platform + ""
            };
            SendToSocketServer(WebConstants.SocketEmits.LeaveTable, JsonUtility.ParseIntoString(data));
        }




        /// <summary>
        /// Emits only while the socket is open; otherwise the request is dropped without notice.
        /// The JSON text is decoded into an object before the emit, and it defaults to an empty
        /// object.
        /// </summary>
        public void SendToSocketServer(string socketRequestEvents, string dataToSend = "{}")
        {
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                socketManager.Socket.Emit(socketRequestEvents, Json.Decode(dataToSend));
            }
        }

        #endregion Socket_Requests

        #region Common_Method

        /// <summary>
        /// Called from socket callbacks; it only appends, leaving all handling to the dispatch
        /// loop.
        /// </summary>
        void OnSocketResponseFound(SocketResponseEvents eventName, string responseText, bool isIncludeBrackets)
        {
            if (isIncludeBrackets) { responseText = "[" + responseText + "]"; }
            socketResponse.Add(new SocketResponse(eventName, responseText));
        }

        /// <summary>
        /// Unlike DisconnetForReconnection, this also discards queued events and cancels the
        /// dispatch loop; a later Connect starts the loop again.
        /// </summary>
        public void DisconnectSocket()
        {
            if (socketManager != null && socketManager.Socket.IsOpen)
            {
                Debug.LogError("socket disconnected-------------------");
                socketManager.Close();
            }
            socketResponse.Clear();

            if (IsInvoking(nameof(HandleSocketResponse)))
            {
                CancelInvoke(nameof(HandleSocketResponse));
            }

        }

        /// <summary>
        /// Closes the socket and replaces the queue with a single DISCONNECT entry, so the next
        /// dispatch tick starts the reconnect procedure. Does nothing when no manager exists.
        /// </summary>
        public void DisconnetForReconnection()
        {
            if (socketManager != null)
            {
                Debug.LogError("socket Disconnected---------------------");
                socketManager.Close();
                socketResponse.Clear();

                SocketResponse socketResponseObj = new SocketResponse();
                socketResponseObj.eventType = SocketResponseEvents.DISCONNECT;
                socketResponse.Add(socketResponseObj);

            }
        }

        #endregion Common_Method


        #region COROUTINE
        /// <summary>
        /// Checks connectivity every INTERNET_CHECK_DELAY seconds (2) for the object's lifetime. In
        /// a game scene each failed check shows a message whose button returns to the main menu.
        /// </summary>
        IEnumerator WaitAndCheckInternetConnection()
        {
            while (true)
            {
                yield return new WaitForSeconds(WebConstants.INTERNET_CHECK_DELAY);
                if (!WebServices.instance.IsInternetAvailable())
                {
                    if (InGameManager.instance != null)
                    {
                        InGameUiManager.instance.ShowMessage("Internet Connection is slow", () =>
                      {
                          InGameManager.instance.LoadMainMenu();
                      }, "Ok");
                    }
                }
            }
        }

        #endregion COROUTINE
    }
}
