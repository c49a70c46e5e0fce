using System;
using System.Collections;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Counts a table message's remaining time down once a second and reports every tick.
    /// GameManager.SpawnTimer makes one; InGameManager keeps one for betting and one for results.
    /// </summary>
    public class TimerScript : MonoBehaviour
    {
        private Action<ProcessedTimeData> _callBack;
        private IEnumerator _countDownRoutine;

        public void SetCallBackMethod(Action<ProcessedTimeData> callBack)
        {
            _callBack = callBack;
        }

        /// <summary>
        /// Restarts the count from the message's time. The first tick goes out at once, then one a
        /// second down to 0. Ticks of a result message are marked isResultCountDown.
        /// </summary>
        public void UpdateCountDown(TableMessageData tableMessage)
        {
            bool isResult = tableMessage.gameState != null && tableMessage.gameState.state == WebConstants.GameStates.RESULT;

            if (_countDownRoutine != null)
            {
                StopCoroutine(_countDownRoutine);
            }
            _countDownRoutine = CountDown(tableMessage.time.remainingTime, tableMessage.time.totalTime, isResult);
            StartCoroutine(_countDownRoutine);
        }

        IEnumerator CountDown(int remainingTime, int totalTime, bool isResult)
        {
            // Each tick is measured from the start, so slow frames do not make the count drift.
            float startTime = Time.time;
            int tick = 0;
            while (remainingTime - tick >= 0)
            {
                ProcessedTimeData processedTimeData = new ProcessedTimeData();
                processedTimeData.remainingTime = remainingTime - tick;
                processedTimeData.totalTime = totalTime;
                processedTimeData.isResultCountDown = isResult;
                _callBack?.Invoke(processedTimeData);

                tick++;
                float wait = startTime + tick - Time.time;
                if (wait > 0)
                {
                    yield return new WaitForSeconds(wait);
                }
            }
            _countDownRoutine = null;
        }
    }

    /// <summary>
    /// One countdown tick, in whole seconds.
    /// </summary>
    public class ProcessedTimeData
    {
        public int remainingTime;
        public int totalTime;
        public bool isResultCountDown;
    }
}
