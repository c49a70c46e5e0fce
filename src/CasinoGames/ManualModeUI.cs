using System;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Manual roulette: the spin button submits the bets and the server answers with a result at
    /// once. With auto spin on, the same bets are spun again after every result for as long as the
    /// balance covers them.
    /// </summary>
    [Serializable]
    public class ManualModeUI
    {
        public Button spinButton;
        public Button autoSpinButton;
        public Text autoSpinText;

        private bool _isAutoSpin;

        public void Init(Action onSpin)
        {
            spinButton.onClick.AddListener(() => onSpin());
            if (autoSpinButton != null)
            {
                autoSpinButton.onClick.AddListener(ToggleAutoSpin);
            }

            SetAutoSpin(false);
        }

        /// <summary>
        /// Called when a spin starts and again when its result has been shown. Returns whether
        /// another spin should follow; auto spin turns itself off when the balance cannot pay the
        /// bets once more.
        /// </summary>
        public bool Spin()
        {
            if (!_isAutoSpin)
            {
                return false;
            }

            BalaneUi balanceUI = BetHandller.instance.GetBalanceUI();
            if (balanceUI.totalBet <= 0 || balanceUI.availableBalance < balanceUI.totalBet)
            {
                SetAutoSpin(false);
                return false;
            }

            return true;
        }

        private void ToggleAutoSpin()
        {
            SetAutoSpin(!_isAutoSpin);
        }

        private void SetAutoSpin(bool isOn)
        {
            _isAutoSpin = isOn;
            if (autoSpinText != null)
            {
                autoSpinText.text = isOn ? "Auto Spin: On" : "Auto Spin: Off";
            }
        }
    }
}
