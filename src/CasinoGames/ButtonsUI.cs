using System;
using UnityEngine.UI;

namespace CasinoGames
{
    public enum ButtonEvent
    {
        SubmitBet,
        DoubleUp,
        PrevBet,
        TakeBet,
        Clear,
        ClearLastBet,
        RemoveBet
    }

    /// <summary>
    /// The table's action buttons. A table may leave out any of them.
    /// Submit, double and repeat-previous and take form the state buttons (one state at a time);
    /// clear, clear last, remove and undo only make sense with chips on the table and are toggled
    /// together as the bet place buttons. Odd, even, upper and lower always stay as the scene has
    /// them.
    /// </summary>
    [Serializable]
    public class ButtonsUI
    {
        public Button submitBetButton;
        public Button doubleUpButton;
        public Button prevBetButton;
        public Button takeBetButton;
        public Button clearButton;
        public Button clearLastBetButton;
        public Button removeBetButton;

        public Button oddButton;
        public Button evenButton;
        public Button undoButton;
        public Button upperButton;
        public Button lowerButton;

        public void Init(Action<ButtonEvent> onClickEvent, Action<string> onClickString)
        {
            AddListener(submitBetButton, () => onClickEvent(ButtonEvent.SubmitBet));
            AddListener(doubleUpButton, () => onClickEvent(ButtonEvent.DoubleUp));
            AddListener(prevBetButton, () => onClickEvent(ButtonEvent.PrevBet));
            AddListener(takeBetButton, () => onClickEvent(ButtonEvent.TakeBet));
            AddListener(clearButton, () => onClickEvent(ButtonEvent.Clear));
            AddListener(clearLastBetButton, () => onClickEvent(ButtonEvent.ClearLastBet));
            AddListener(removeBetButton, () => onClickEvent(ButtonEvent.RemoveBet));

            AddListener(oddButton, () => onClickString("odd"));
            AddListener(evenButton, () => onClickString("even"));
            AddListener(undoButton, () => onClickString("undo"));
            AddListener(upperButton, () => onClickString("upper"));
            AddListener(lowerButton, () => onClickString("lower"));

            // Nothing is offered until BetHandller.UpdateButtons knows the round's state.
            HideAll();
        }

        /// <summary>
        /// A held win waits to be taken: only the take button is offered.
        /// </summary>
        public void ShowTakeBetButton()
        {
            SetStateButtons(false, false, true);
        }

        /// <summary>
        /// Clear, clear last, remove and undo.
        /// </summary>
        public void ToggleBetPlaceButtons(bool isShow)
        {
            Show(clearButton, isShow);
            Show(clearLastBetButton, isShow);
            Show(removeBetButton, isShow);
            Show(undoButton, isShow);
        }

        /// <summary>
        /// Nothing is bet this round yet and last round's bets can be placed again.
        /// </summary>
        public void ShowPrevBetButton()
        {
            SetStateButtons(false, true, false);
        }

        /// <summary>
        /// Chips are on the table: they can be submitted or doubled.
        /// </summary>
        public void ShowBetSubmitButtons()
        {
            SetStateButtons(true, false, false);
        }

        public void HideAll()
        {
            SetStateButtons(false, false, false);
        }

        private void SetStateButtons(bool isSubmit, bool isPrevBet, bool isTakeBet)
        {
            Show(submitBetButton, isSubmit);
            Show(doubleUpButton, isSubmit);
            Show(prevBetButton, isPrevBet);
            Show(takeBetButton, isTakeBet);
        }

        private static void Show(Button button, bool isShow)
        {
            if (button != null)
            {
                button.gameObject.SetActive(isShow);
            }
        }

        private static void AddListener(Button button, Action action)
        {
            if (button != null)
            {
                button.onClick.AddListener(() => action());
            }
        }
    }
}
