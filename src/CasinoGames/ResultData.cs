using System;
using System.Collections.Generic;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// The result of the round being shown, and the balance and win that go with it.
    /// </summary>
    [Serializable]
    public class ResultData
    {
        public string lastGameId = "";
        public string number = "";
        public int bonus;
        public double userBalance;
        public double winningAmount;

        // Andar Bahar cards and their sprites (see SetSpriteNumber).
        public List<string> andarCard;
        public List<string> baharCard;
        public string openCard;
        public Sprite openCardSprite;
        public List<Sprite> andarCardSprites = new List<Sprite>();
        public List<Sprite> baharCardSprites = new List<Sprite>();

        /// <summary>
        /// Looks up the sprite of every dealt card. With no open card from the server, the result
        /// number's card stands for it.
        /// </summary>
        public void SetSpriteNumber(int number, List<string> andar, List<string> bahar, CardSpriteData cardSpriteData)
        {
            if (string.IsNullOrEmpty(openCard))
            {
                openCard = number.ToString();
            }
            openCardSprite = cardSpriteData.GetSprite(openCard);

            andarCardSprites.Clear();
            if (andar != null)
            {
                for (int i = 0; i < andar.Count; i++)
                {
                    andarCardSprites.Add(cardSpriteData.GetSprite(andar[i]));
                }
            }

            baharCardSprites.Clear();
            if (bahar != null)
            {
                for (int i = 0; i < bahar.Count; i++)
                {
                    baharCardSprites.Add(cardSpriteData.GetSprite(bahar[i]));
                }
            }
        }
    }

    [Serializable]
    public class Flags
    {
        public bool IsTimeAvailableToBet;
        public bool IsRewardAvailableToClaim;
        public bool IsBetSubmited;
        public bool IsJustEnterOrResume;
        public bool IsGameReconnected;
    }

    /// <summary>
    /// The bets the server holds for this round. previousBets stays null when it holds none.
    /// </summary>
    [Serializable]
    public class PreviousBetData
    {
        public double totalBet;
        public List<BetHistory> previousBets;
    }

    /// <summary>
    /// Kept only for InGameManager's list; nothing fills it.
    /// </summary>
    [Serializable]
    public class MultiBetData
    {
    }
}
