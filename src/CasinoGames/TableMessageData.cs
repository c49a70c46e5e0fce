using System;
using System.Collections.Generic;

namespace CasinoGames
{
    /// <summary>
    /// The "data" block of a tableMessage, read with Newtonsoft. Blocks the server leaves out stay
    /// null; InGameManager checks each one before use.
    /// </summary>
    [Serializable]
    public class TableMessageData
    {
        public TableRoomDetails roomDetails;
        public TableGameState gameState;
        public TableExtraData extraData;
        public GameCountDown time;
        public MatchResult matchResult;
    }

    /// <summary>
    /// The current round and table. Ids arrive as strings or numbers; both read as strings.
    /// </summary>
    [Serializable]
    public class TableRoomDetails
    {
        public string gameId;
        public string roulleteRoomId;
        public string handId;
        public GameTypes gameType;
    }

    /// <summary>
    /// state is "betting", "stopbetting" or "result" (WebConstants.GameStates).
    /// </summary>
    [Serializable]
    public class TableGameState
    {
        public string state;
    }

    /// <summary>
    /// Andar Bahar: the number shown on the card strip; 0 means none yet.
    /// </summary>
    [Serializable]
    public class TableExtraData
    {
        public int number;
    }

    /// <summary>
    /// Whole seconds; the server must send integers.
    /// </summary>
    [Serializable]
    public class GameCountDown
    {
        public int remainingTime;
        public int totalTime;
    }

    [Serializable]
    public class MatchResult
    {
        public string number;
        public int bonusX;
        public AndarBaharResult andarBahar;
    }

    /// <summary>
    /// Andar Bahar cards as dealt: one name per card (for example "7" or "KH"); a card sprite with
    /// the same name shows it.
    /// </summary>
    [Serializable]
    public class AndarBaharResult
    {
        public List<string> andar;
        public List<string> bahar;
        public string openCard;
    }
}
