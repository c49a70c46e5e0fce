/*
 * Fills one modal message and picks its layout: the ok button alone, or the yes and no pair, with
 * the unused buttons hidden. Both show methods only set text, visibility and listeners, not the
 * screen's own active state. SetButton rebinds each visible button so that a click closes this
 * object and then runs the given action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Modal message on the Message screen, with one button (ok) or two (yes and no). A click
    /// hides the screen, then runs that button's action.
    /// </summary>
    public class MessageScript : MonoBehaviour
    {
        [SerializeField] private Text _messageText;
        [SerializeField] private Button _okButton;
        [SerializeField] private Text _okButtonText;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Text _yesButtonText;
        [SerializeField] private Button _noButton;
        [SerializeField] private Text _noButtonText;

        public void ShowSingleButtonPopUp(string message, Action okAction, string okButtonText)
        {
            _messageText.text = message;
            _okButton.gameObject.SetActive(true);
            _yesButton.gameObject.SetActive(false);
            _noButton.gameObject.SetActive(false);
            SetButton(_okButton, _okButtonText, okButtonText, okAction);
        }

        public void ShowDualButtonPopUp(string message, Action yesAction, Action noAction, string yesButtonText, string noButtonText)
        {
            _messageText.text = message;
            _okButton.gameObject.SetActive(false);
            _yesButton.gameObject.SetActive(true);
            _noButton.gameObject.SetActive(true);
            SetButton(_yesButton, _yesButtonText, yesButtonText, yesAction);
            SetButton(_noButton, _noButtonText, noButtonText, noAction);
        }

        private void SetButton(Button button, Text buttonText, string text, Action action)
        {
            buttonText.text = text;
            // The same buttons serve every popup, so earlier listeners are dropped; otherwise an
            // old popup's action would also run on this click.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                // Hiding comes first so that an action that shows this screen again for a
                // follow-up message is not undone. A null action only closes the screen.
                gameObject.SetActive(false);
                action?.Invoke();
            });
        }
    }
}
