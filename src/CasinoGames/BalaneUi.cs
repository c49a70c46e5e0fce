using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The table's money: the balance still free to bet, the total on the table and the last win,
    /// and their texts.
    /// </summary>
    [Serializable]
    public class BalaneUi
    {
        public double availableBalance;
        public double totalBet;

        public Text balanceText;
        public Text totalBetText;
        public Text winAmountText;
        // Optional: shows "+win" for a moment when a held win is taken.
        public Text winAmtAnimText;

        // How long the taken win stays shown; BetHandller waits as long before it refreshes its buttons.
        public const float WIN_ANIM_TIME = 1.2f;

        private IEnumerator _winAnimRoutine;

        public void Init()
        {
            availableBalance = PlayerDataManager.GetPlayerData().totalWallet;
            totalBet = 0;
            UpdateAllText();
            ShowWinAmount(0);
            if (winAmtAnimText != null)
            {
                winAmtAnimText.gameObject.SetActive(false);
            }
        }

        public void UpdateAllText()
        {
            balanceText.text = BetUtility.ShowBalanceFormat(availableBalance);
            totalBetText.text = BetUtility.ShowBalanceFormat(totalBet);
        }

        public void ShowWinAmount(double winAmt)
        {
            winAmountText.text = BetUtility.ShowBalanceFormat(winAmt);
        }

        public void UpdateTotalBet(double amt)
        {
            totalBet = amt;
            totalBetText.text = BetUtility.ShowBalanceFormat(totalBet);
        }

        /// <summary>
        /// A chip goes on the table: its amount moves from the balance to the total bet.
        /// </summary>
        public void OnPlaceBet(double amt)
        {
            availableBalance -= amt;
            totalBet += amt;
            UpdateAllText();
        }

        /// <summary>
        /// Refunds everything on one spot. Call it before the spot's own RemoveBet clears it.
        /// </summary>
        public void OnRemoveBet(BetData betData)
        {
            availableBalance += betData.totalBetAmt;
            totalBet -= betData.totalBetAmt;
            UpdateAllText();
        }

        /// <summary>
        /// Refunds everything on the table.
        /// </summary>
        public void OnCancelBet()
        {
            availableBalance += totalBet;
            totalBet = 0;
            UpdateAllText();
        }

        /// <summary>
        /// Every spot doubles, so the total bet is charged once more.
        /// </summary>
        public void DoubleUp()
        {
            availableBalance -= totalBet;
            totalBet *= 2;
            UpdateAllText();
        }

        public void ShowLastMatchTotalBet(double lastMatchTotalBet)
        {
            totalBetText.text = BetUtility.ShowBalanceFormat(lastMatchTotalBet);
        }

        public void UpdateAvailableBalance(double balance)
        {
            availableBalance = balance;
            UpdateAllText();
        }

        /// <summary>
        /// Shows the taken win beside the new balance for a moment, then hides it again.
        /// </summary>
        public void ToggleWinAmtAnim(bool isShow, double winAmt, double balance)
        {
            balanceText.text = BetUtility.ShowBalanceFormat(balance);
            if (winAmtAnimText == null)
            {
                return;
            }

            if (_winAnimRoutine != null)
            {
                BetHandller.instance.StopCoroutine(_winAnimRoutine);
                _winAnimRoutine = null;
            }

            winAmtAnimText.text = "+" + BetUtility.ShowBalanceFormat(winAmt);
            winAmtAnimText.gameObject.SetActive(isShow);
            if (isShow)
            {
                _winAnimRoutine = WaitAndHideWinAmt();
                BetHandller.instance.StartCoroutine(_winAnimRoutine);
            }
        }

        private IEnumerator WaitAndHideWinAmt()
        {
            yield return new WaitForSeconds(WIN_ANIM_TIME);
            winAmtAnimText.gameObject.SetActive(false);
            _winAnimRoutine = null;
        }
    }
}
