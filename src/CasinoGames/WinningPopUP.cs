using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The win popup. InGameUiManager scales parentPopUp in and counts the amount up in the text
    /// that UpdatePopUp returns.
    /// </summary>
    [Serializable]
    public class WinningPopUP
    {
        public GameObject parentPopUp;
        public Text winAmountText;
        public Text bonusText;

        public void ToggleScreen(bool isShow)
        {
            if (parentPopUp != null)
            {
                parentPopUp.SetActive(isShow);
            }
        }

        /// <summary>
        /// Shows the bonus ("2X"; empty without a bonus) and the amount; the caller then counts the
        /// returned text up to it.
        /// </summary>
        public Text UpdatePopUp(int bonus, double winAmount)
        {
            if (bonusText != null)
            {
                bonusText.text = bonus > 1 ? bonus + "X" : "";
            }
            winAmountText.text = winAmount.ToString("0.00");
            return winAmountText;
        }
    }
}
