/*
 * Maps each TableTextType to a fixed English notice and writes that, or any other text, into
 * messageText. Showing or hiding the popup is a separate call to ToggleScreen, so setting the text
 * alone does not make the popup visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The short table notice, e.g. "Place Your Bets".
    /// </summary>
    [Serializable]
    public class WarningPopUP
    {
        public GameObject popUP;
        public Text messageText;

        public void ToggleScreen(bool isShow)
        {
            // With popUP unassigned, ToggleScreen does nothing instead of throwing.
            if (popUP != null)
            {
                popUP.SetActive(isShow);
            }
        }

        public void ShowPopUP(string message)
        {
            messageText.text = message;
        }

        public void ShowPopUP(TableTextType textType)
        {
            ShowPopUP(GetText(textType));
        }

        private static string GetText(TableTextType textType)
        {
            switch (textType)
            {
                case TableTextType.MinBet:
                    return "Minimum Bet is 1";
                case TableTextType.ForAmusement:
                    return "For Amusement Only";
                case TableTextType.BetSubmited:
                    return "Bet Submited";
                case TableTextType.Won:
                    return "Congratulations!!! you won.";
                case TableTextType.BetTimeOver:
                    return "No More Bet";
                case TableTextType.TakeBet:
                    return "Take Your Winning";
                case TableTextType.PlaceYourBets:
                    return "Place Your Bets";
            }
            // A value outside the seven named cases, such as an integer cast to the enum, falls
            // through to the empty string and clears the popup text.
            return "";
        }
    }

    public enum TableTextType
    {
        MinBet,
        ForAmusement,
        BetSubmited,
        Won,
        BetTimeOver,
        TakeBet,
        PlaceYourBets
    }
}
