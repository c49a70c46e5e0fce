/*
 * Exposes the ping pong result through a static instance; ShowWinAnimation hands the result to the
 * inherited PlayResult, which runs the animation and then calls back.
 */
using System;

namespace CasinoGames
{
    /// <summary>
    /// Ping pong result: the winning number.
    /// </summary>
    public class PingPongResultUiManager : ResultAnimation
    {
        public static PingPongResultUiManager instance;

        private void Awake()
        {
            instance = this;
        }

        public void ShowWinAnimation(ResultData resultData, Action<ResultData> callBack)
        {
            PlayResult(resultData, callBack);
        }
    }
}
