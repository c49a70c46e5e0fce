using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// One bet spot on a table: what it bets on, how much is on it and the chip that shows it.
    /// BetHandller instantiates the chip when a bet is placed; the spot keeps it until the bet is
    /// removed, undone to zero or cleared.
    /// </summary>
    [Serializable]
    public class BetData
    {
        // Written in front of the amount on every chip; BetHandller resets it at each table start.
        public static string CHIPS_PREFIX = "";

        // Name of the optional child of a spot that is shown while its number is the winning one.
        private const string HIGHLIGHT_NAME = "Highlight";

        public string betNumber;
        // Server bet type code (BetUtility.ParseIntoServerBetType); "50" and "51" are the
        // client-only split and street groups that BetHandller expands into their parts.
        public string betTypeIndex;
        public double totalBetAmt;
        public GameObject chips;
        public GameObject numberObj;
        public Text chipsText;

        private BetData(GameObject m_numberObj, string m_betNumber, string m_serverType)
        {
            numberObj = m_numberObj;
            betNumber = m_betNumber;
            betTypeIndex = m_serverType;
            totalBetAmt = 0;
        }

        #region FACTORIES
        /// <summary>
        /// A roulette spot bets on its own name: "17", "1_2" for a split, "1_2_3_..." for an
        /// outside bet, "asbsc" for a street set, "RedColor" and so on.
        /// </summary>
        public static BetData CreateRouletteInstance(GameObject m_numberObj, string serverType)
        {
            return new BetData(m_numberObj, m_numberObj.name, serverType);
        }

        public static BetData CreateAndarBaharIntance(GameObject m_numberObj, string m_betNumber, string serverType)
        {
            return new BetData(m_numberObj, m_betNumber, serverType);
        }

        public static BetData CreateFunTargetInstance(GameObject m_numberObj, string m_betNumber, string serverType)
        {
            return new BetData(m_numberObj, m_betNumber, serverType);
        }

        public static BetData CreateFunTargetTimerInstance(GameObject m_numberObj, string m_betNumber, string serverType)
        {
            return new BetData(m_numberObj, m_betNumber, serverType);
        }
        #endregion

        public Vector3 GetChipsSpawnPos()
        {
            // The chip sits on the spot, whatever parent it was spawned under.
            return numberObj.transform.position;
        }

        public void OnClickOnPlaceBet(double amt)
        {
            totalBetAmt += amt;
            UpdateChipsText();
        }

        public void UpdateChipsImage(Sprite sprite)
        {
            if (chips != null)
            {
                chips.GetComponent<Image>().sprite = sprite;
            }
        }

        /// <summary>
        /// Takes the whole bet off this spot. The refund is BalaneUi.OnRemoveBet's job and must be
        /// done before, while totalBetAmt still holds the amount.
        /// </summary>
        public void RemoveBet()
        {
            totalBetAmt = 0;
            DestroyChips();
        }

        /// <summary>
        /// Takes one placement back; the chip goes away when nothing is left on the spot.
        /// </summary>
        public void Undo(double amt)
        {
            totalBetAmt -= amt;
            if (totalBetAmt <= 0)
            {
                totalBetAmt = 0;
                DestroyChips();
            }
            else
            {
                UpdateChipsText();
            }
        }

        public void DoubleUp()
        {
            if (totalBetAmt > 0)
            {
                totalBetAmt *= 2;
                UpdateChipsText();
            }
        }

        /// <summary>
        /// Clears the spot without any refund. Returns true when a chip was on it.
        /// </summary>
        public bool DeleteBet()
        {
            bool isDeleted = chips != null;
            totalBetAmt = 0;
            DestroyChips();
            return isDeleted;
        }

        public void ToggleNumberHightLightEffect(bool isShow)
        {
            Transform highLight = numberObj.transform.Find(HIGHLIGHT_NAME);
            if (highLight != null)
            {
                highLight.gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Shows a bet the server holds for this round. The old chips were already destroyed by
        /// BetHandller, so a new chip is always made, under the same parent PlaceBet uses.
        /// </summary>
        public void ShowLastBet(BetHistory betHistory, BetHandller.BettingPlaceData bettingPlaceData)
        {
            Transform spawnParent = bettingPlaceData.chipsSpawnParent;
            Scenes scene = BetHandller.instance.GetCurrentScenes();
            if (scene == Scenes.Spin2WinProTimer || scene == Scenes.AndarBahar)
            {
                spawnParent = numberObj.transform;
            }

            chips = UnityEngine.Object.Instantiate(bettingPlaceData.chipsPrefab, spawnParent);
            chips.transform.position = GetChipsSpawnPos();
            chipsText = chips.transform.Find("Text").GetComponent<Text>();

            totalBetAmt = betHistory.betAmount;
            UpdateChipsText();
            BetHandller.instance.OnBetPlaceOnNumber(this);
        }

        private void UpdateChipsText()
        {
            if (chipsText != null)
            {
                chipsText.text = CHIPS_PREFIX + BetUtility.ShowBalanceFormat(totalBetAmt);
            }
        }

        private void DestroyChips()
        {
            if (chips != null)
            {
                UnityEngine.Object.Destroy(chips);
            }

            chips = null;
            chipsText = null;
        }
    }

    /// <summary>
    /// One (position, amount) pair: a bet to send, or one the server reports back.
    /// </summary>
    [Serializable]
    public class BetHistory
    {
        public string betPosition;
        public double betAmount;

        public BetHistory(string position, double amount)
        {
            betPosition = position;
            betAmount = amount;
        }

        public BetHistory(BetData betData)
        {
            betPosition = betData.betNumber;
            betAmount = betData.totalBetAmt;
        }
    }

    /// <summary>
    /// The placed bets of one server bet type.
    /// </summary>
    public class BetLocalData
    {
        public string betType;
        public List<BetHistory> betHistory = new List<BetHistory>();
    }

    /// <summary>
    /// One placement, so that Undo can take it back.
    /// </summary>
    [Serializable]
    public class UndoData
    {
        public BetData betData;
        public double amt;

        public UndoData(BetData m_betData, double m_amt)
        {
            betData = m_betData;
            amt = m_amt;
        }
    }
}
