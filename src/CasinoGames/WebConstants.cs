/*
 * Holds server addresses, timing limits and the string names used for HTTP endpoints and socket
 * events. The base address comes from the GAME_SERVER_URL environment variable, with a built-in
 * default, and the API and socket URLs append ports to it. SocketController uses GetSocketURL,
 * SocketEmits and GetSocketResponseEvent to map its enum values onto the event names the server
 * sends and expects, and GetApiUrl does the same for HTTP request keys.
 */
using System;

namespace CasinoGames
{    
    public static class WebConstants
    {
        /// <summary>
        /// Static readonly fields are fixed once at type initialization, so changing the
        /// environment variable afterwards has no effect.
        /// </summary>
        public static readonly string BASE_URL = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "https://game-server.example";
        /// <summary>
        /// Ports are appended directly, so BASE_URL must not end with a slash or carry its own
        /// port.
        /// </summary>
        public static readonly string API_URL = BASE_URL + ":3038";
        public static readonly string SOCKET_URL = BASE_URL + ":3039";

        public static readonly string LUDO_SOCKET_URL = BASE_URL+":3035";
        public const int MAX_API_WAITING_TIME = 10;
        public const int MAX_WAITING_TIME_TO_DOWNLOAD_IMAGE = 120;
        public const int RESEND_OTP_COUNT_DOWN = 5;
        /// <summary>
        /// Seconds between the internet checks in SocketController.
        /// </summary>
        public const int INTERNET_CHECK_DELAY = 2;
        public const float DATA_SEND_BUFFER_TIME = 2f;
        public const string ACCOUNT_BLOCK_OR_BET_BLOCK_TEXT = "Your account is blocked please contact to your agent or distributor";

        public static Uri GetSocketURL()
        {
            // The Socket.IO handshake path is appended to the socket address.
            return new Uri(SOCKET_URL+"/socket.io/");
        }

        #region Api_Url

        /// <summary>
        /// Maps a request key to its endpoint URL and returns an empty string for any key not
        /// listed. GetNumberHistory and GetQuizHistory map to the same endpoint.
        /// </summary>
        public static string GetApiUrl(WebRequestKey keyName)
        {
            switch (keyName)
            {
                case WebRequestKey.Login: return API_URL + "/auth/login";
                case WebRequestKey.SignUp: return API_URL + "/auth/signup";
                case WebRequestKey.GetRoomDetails: return API_URL + "/game/getRoomsDetails";
                case WebRequestKey.ChangePassword: return API_URL + "/auth/changePassword";
                case WebRequestKey.GetSettings: return API_URL + "/game/getSetting";
                case WebRequestKey.GetUserDetails: return API_URL + "/auth/getUserDetails";
                case WebRequestKey.GetNumberHistory: return API_URL + "/game/getGameResults";
                case WebRequestKey.TakeBet: return API_URL + "/game/takeBet";
                case WebRequestKey.GetQuizHistory: return API_URL + "/game/getGameResults";
                case WebRequestKey.AddCash: return API_URL + "/user/addCashRequest";
                case WebRequestKey.Withdraw: return API_URL + "/user/addWithdrawCashRequest";
                case WebRequestKey.UpdateReferralAmount: return API_URL + "/user/claimedReferralAmount";
                case WebRequestKey.ReferralLink: return API_URL + "/auth/inviteUsers/";
                case WebRequestKey.LogOut: return API_URL + "/auth/logout";
                case WebRequestKey.GameHistoryManualRoulette: return API_URL + "/game/getGameHistory";
                case WebRequestKey.SetLudoPlayerProgressData: return API_URL + "/ludo/updateLudoPlayerProgress";

            }
            return "";
        }
        #endregion Api_Url

        #region Socket_Requests

        public struct GameStates
        {
            public const string BET_LOCK = "stopbetting";
            public const string RESULT = "result";
            public const string BETTING = "betting";
            public const string LastQuiz = "lastQuiz";
        }

        /// <summary>
        /// Event names emitted to the server; SocketController itself sends Login, JoinGame, ReJoin
        /// and LeaveTable.
        /// </summary>
        public struct SocketEmits
        {
            public const string Login = "login";
            public const string JoinGame = "joinGame";
            public const string ReJoin = "reJoinGame";
            public const string LeaveTable = "leaveRoom";
            public const string SubmitBet = "submitBet";

            public const string SubmitBetNew = "updateBet";
            public const string CancelBet = "cancelBet";
            public const string SubmitManualMode = "submitManualBet";
            public const string SubmitBetFinal = "submitBetFinal";
            public const string SubmitBetForSpinWheel = "spinWheel";
            public const string TakeBet = "takeBet";

        }
        #endregion Socket_Requests

        #region Socket_Response

        /// <summary>
        /// Maps each listened event to the name the server uses. An unlisted value logs an error
        /// and returns an empty string.
        /// </summary>
        public static string GetSocketResponseEvent(SocketResponseEvents responseEvent)
        {
            switch (responseEvent)
            {
                case SocketResponseEvents.TABLE_MESSAGE: return "tableMessage";
                case SocketResponseEvents.PLAYER_OBJECT: return "playerObj";
                case SocketResponseEvents.ON_BET_RESPONSE_FOUND: return "submitBetRes";
                case SocketResponseEvents.ON_RECONNECTED: return "reJoinGameRes";
                case SocketResponseEvents.ON_JOININNING_MESSAGE_FOUND: return "joinGameRes";
                case SocketResponseEvents.LEAVE_TABLE: return "leaveRoomRes";
                case SocketResponseEvents.CONNECT: return "connect";
                case SocketResponseEvents.DISCONNECT: return "disconnect";
                case SocketResponseEvents.TAKE_BET_RESPONSE: return "takeBetRes";
                case SocketResponseEvents.UPDATE_EVENT: return "update-event";
                case SocketResponseEvents.LOGIN: return "loginRes";
                case SocketResponseEvents.SUBMIT_BET_NEW: return "updateBetRes";
                case SocketResponseEvents.CANCEL_BET: return "cancelBetRes";
            }
            UnityEngine.Debug.LogError("Unhadled request event found = " + responseEvent.ToString());
            return "";
        }
        #endregion Socket_Response
    }
}
