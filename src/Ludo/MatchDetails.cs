namespace Ludo
{
    /// <summary>
    /// A Ludo match as UtilityScript.GetTableIdText shows it.
    /// </summary>
    public class MatchDetails
    {
        public GameMode gameMode;
        public string tableId;
        public string roomId;
        public double winnigAmount;
        public bool isQuickMode;
    }

    public enum GameMode
    {
        PlAY_WITH_COMPUTER,
        PlAY_WITH_FRIENDS,
        TOURNAMENT
    }
}
