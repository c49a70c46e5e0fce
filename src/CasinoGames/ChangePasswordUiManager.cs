/*
 * Changes the player's password. Each time the screen opens, all three fields and the message are
 * cleared. A submit checks the fields in a fixed order, stops at the first failure with a message,
 * and posts only a form that passes every check. The answer comes back to OnServerResponseFound:
 * on success it stores the new password in the saved player data, closes the screen and shows the
 * server's message in the main menu; otherwise it shows that message on the form.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Change password screen: old, new and confirm fields, checked in order, then posted.
    /// </summary>
    public class ChangePasswordUiManager : MonoBehaviour
    {
        public InputField OldPasswordField;
        public InputField NewPasswordField;
        public InputField ConfirmPasswordField;
        public Text MessageText;

        void OnEnable()
        {
            ResetAllFields();
        }

        void ResetAllFields()
        {
            OldPasswordField.text = "";
            NewPasswordField.text = "";
            ConfirmPasswordField.text = "";
            MessageText.text = "";
        }

        /// <summary>
        /// Only the first failing check is shown, so an empty old field hides a mismatch below it
        /// until it is filled in.
        /// </summary>
        void OnSubmitChangePassword()
        {
            if (string.IsNullOrEmpty(OldPasswordField.text))
            {
                MessageText.text = "Please enter old password";
                return;
            }
            if (!Ludo.ValidationsScript.IsValidPassword(NewPasswordField.text))
            {
                MessageText.text = "New password should have at least 3 characters";
                return;
            }
            if (!NewPasswordField.text.Equals(ConfirmPasswordField.text))
            {
                MessageText.text = "Password and Confirm password does not match";
                return;
            }
            MessageText.text = "";

            var values = new
            {
                oldPassword = OldPasswordField.text,
                newPassword = NewPasswordField.text,
                confirmPassword = ConfirmPasswordField.text
            };

            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.ChangePassword, values.ParseIntoString(), OnServerResponseFound));
        }

        /// <summary>
        /// The click sound plays for every event name, including one that matches no case, which
        /// then does nothing else.
        /// </summary>
        public void OnClickEvent(string eventName)
        {
            SoundManager.instance.PlaySound(SoundTypes.Buttons);
            switch (eventName)
            {
                case "submit":
                    OnSubmitChangePassword();
                    break;
                case "close":
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.ChangePassword, false);
                    break;
            }
        }

        /// <summary>
        /// The new password is read back from its field when the answer arrives, so that field must
        /// still hold the submitted value; OnEnable clears it only when the screen opens again.
        /// </summary>
        public void OnServerResponseFound(ResponseData responseData)
        {
            // When no answer arrives, the error is shown on the form and the screen stays open,
            // just as when the server refuses.
            if (!responseData.IsResponseFound(out string error))
            {
                MessageText.text = error;
                return;
            }

            var jsonData = responseData.response.ParseIntoJsonObject();
            if (JsonUtility.IsSuccess(jsonData))
            {
                // A remembered password must follow the change, or the next login form is stale.
                PlayerDataManager.GetPlayerData().password = NewPasswordField.text;
                PlayerDataManager.Save();
                MainMenuController.instance.ToggleScreen(MainMenuScreens.ChangePassword, false);
                MainMenuController.instance.ShowMessage(JsonUtility.GetMessage(jsonData));
            }
            else
            {
                MessageText.text = JsonUtility.GetMessage(jsonData);
            }
        }
    }
}
