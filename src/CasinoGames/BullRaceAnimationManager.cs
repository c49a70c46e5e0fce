using System;

namespace CasinoGames
{
    /// <summary>
    /// Bull race result: the winning bull's number.
    /// </summary>
    public class BullRaceAnimationManager : ResultAnimation
    {
        public static BullRaceAnimationManager instance;

        private void Awake()
        {
            instance = this;
        }

        public void ShowAnimation(ResultData resultData, Action<ResultData> callBack)
        {
            PlayResult(resultData, callBack);
        }
    }
}
