using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// The GoldenJackpot win panel for a roulette number: odd or even, low or high half, dozen,
    /// column and colour. Zero belongs to none of them.
    /// </summary>
    public class EvenOddNumbers
    {
        public string number;
        public string evenOdd = "";
        public string halfRange = "";
        public string dozenRange = "";
        public string colNumber = "";
        public Color colorCode;

        public EvenOddNumbers(HistoryData historyData, Scenes scene)
        {
            number = CommonUtility.ConvertWheelNumberIntoLocalValue(historyData.number, scene);
            colorCode = CommonUtility.GetTextProperties(historyData.number).color;

            if (!int.TryParse(historyData.number, out int value) || value < 1 || value > 36)
            {
                return;
            }
            evenOdd = value % 2 == 0 ? "Even" : "Odd";
            halfRange = value <= 18 ? "1-18" : "19-36";
            int dozen = (value - 1) / 12;
            dozenRange = (dozen * 12 + 1) + "-" + (dozen * 12 + 12);
            colNumber = "Col " + ((value - 1) % 3 + 1);
        }
    }
}
