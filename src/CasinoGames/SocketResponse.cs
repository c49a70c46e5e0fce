/*
 * Holds one socket event as its kind and raw JSON text, and declares the event kinds and the
 * socket states.
 */
namespace CasinoGames
{
    /// <summary>
    /// One socket event queued by SocketController: which event and its JSON text.
    /// </summary>
    public class SocketResponse
    {
        public SocketResponseEvents eventType;
        public string data;

        public SocketResponse()
        {
            // Empty rather than null, so a default response can be read as text without a null
            // check.
            data = "";
        }

        public SocketResponse(SocketResponseEvents eventType, string data)
        {
            this.eventType = eventType;
            this.data = data;
        }
    }

    public enum SocketResponseEvents
    {
        CONNECT,
        DISCONNECT,
        TABLE_MESSAGE,
        PLAYER_OBJECT,
        ON_BET_RESPONSE_FOUND,
        ON_RECONNECTED,
        LEAVE_TABLE,
        ON_JOININNING_MESSAGE_FOUND,
        TAKE_BET_RESPONSE,
        UPDATE_EVENT,
        LOGIN,
        SUBMIT_BET_NEW,
        CANCEL_BET
    }

    public enum SocketState
    {
        /// <summary>
        /// The default value of a SocketState field.
        /// </summary>
        NULL,
        Connecting,
        Game_Running,
        ReConnecting
    }
}
