using System;

namespace CasinoGames
{
    /// <summary>
    /// Car race result: the winning car's number.
    /// </summary>
    public class CarRaceAnimationController : ResultAnimation
    {
        public static CarRaceAnimationController instance;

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
