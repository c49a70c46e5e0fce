/*
 * Writes the remaining betting time into the countdown text, clamped at zero, so a remaining time
 * of -2 shows "0".
 */
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Shows the betting countdown, e.g. "12".
    /// </summary>
    public class CountDownUiManager : MonoBehaviour
    {
        [SerializeField]
        private Text _countDownText;

        public void UpdateCountDown(ProcessedTimeData processedTimeData)
        {
            _countDownText.text = Mathf.Max(processedTimeData.remainingTime, 0).ToString();
        }
    }
}
