/*
 * Runs the withdraw screen. Each time it is enabled it reads the fee percent and wallet balance,
 * clears the form and shows the balance; these two values are kept and used by the later handlers,
 * so they stay as they were when the screen opened. As the amount is edited OnAmountChange shows
 * the remaining balance and the payout after the fee. Submitting checks the form, posts it, and
 * OnServerResponseFound refreshes records and closes the screen on a success reply.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class WithdrawUiManager : MonoBehaviour
    {
        public Text totalBalance;
        public Text txtFee;
        public InputField WithdrawAmtField;
        public InputField NetWithdrawField;
        public InputField UPIField;
        public InputField AccountHolderName;
        public InputField AccNoField;
        public InputField IfscField;

        /// <summary>
        /// Wallet balance read in OnEnable, not refreshed until the screen is enabled again.
        /// </summary>
        float totalAmount;
        /// <summary>
        /// Holds a fraction once OnEnable has run, e.g. 2 percent is stored as 0.02; any value set
        /// in the Inspector is overwritten on enable.
        /// </summary>
        public float fees;
        void OnEnable()
        {

            fees = GameManager.instance.settingsData.withdrawDeductPercent;
            // The label shows the percent before it is turned into a fraction, e.g. "Fee 5%" while
            // fees becomes 0.05.
            txtFee.text = "Fee " + fees.ToString() + "%";

            fees /= 100;

            ResetAllFields();
            totalAmount = float.Parse(PlayerDataManager.GetPlayerData().totalWallet.ToString());


            // The shown balance drops any fraction, e.g. 150.75 shows as 150.
            UpdateAmount((int)totalAmount);

            // A balance of zero or less locks the amount field; submit checks the amount against
            // the balance as well.
            if (totalAmount <= 0)
            {
                WithdrawAmtField.interactable = false;
                return;
            }
            WithdrawAmtField.interactable = true;
        }

        private void UpdateAmount(int amount)
        {

            totalBalance.text = "Total Balance : " + amount;
        }

        void ResetAllFields()
        {
            NetWithdrawField.text = "";
            WithdrawAmtField.text = "";
            AccountHolderName.text = "";
            UPIField.text = "";
            AccNoField.text = "";
            IfscField.text = "";
        }

        /// <summary>
        /// Recomputes the remaining balance and net payout on each edit. Text that is not a whole
        /// number, such as a lone minus sign, counts as an empty field.
        /// </summary>
        public void OnAmountChange()
        {
            int withdrawAmount;
            int remainingBalance;

            // With a balance of 500 and a fee of 0.02, entering 200 shows 300 remaining and a net
            // of 196.
            if (int.TryParse(WithdrawAmtField.text, out withdrawAmount))
            {
                remainingBalance = (int)totalAmount;
                if (withdrawAmount <= (int)totalAmount)  // user enter the amount less than the total amount
                {
                    remainingBalance -= withdrawAmount;
                    UpdateAmount(remainingBalance);
                    float netAmount = withdrawAmount - withdrawAmount * fees;
                    NetWithdrawField.text = netAmount.ToString();
                }
                else  //user enter more than total amount then auto update the amount to max amount
                {
                    // An entry above the balance is clamped: entering 800 with 500 available
                    // writes 500 back into the field, shows 0 remaining and a net of 490.
                    withdrawAmount = (int)totalAmount;
                    remainingBalance -= withdrawAmount;
                    UpdateAmount(remainingBalance);
                    float netAmount = withdrawAmount - withdrawAmount * fees;
                    NetWithdrawField.text = netAmount.ToString();
                    WithdrawAmtField.text = withdrawAmount.ToString();
                }
            }
            else   //if user remove amount
            {

                // An empty or unreadable field means nothing is withdrawn: the full balance is shown
                // and the net payout reads 0.
                remainingBalance = (int)totalAmount;
                remainingBalance -= 0;
                float netAmount = 0 - 0 * fees;

                NetWithdrawField.text = netAmount.ToString();
                UpdateAmount(remainingBalance);
            }

        }

        void OnSubmitWithdraw()
        {
            // The checks run in order and the first failure shows its message and stops the
            // submit.
            if (string.IsNullOrEmpty(WithdrawAmtField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter amount to withdraw");
                return;
            }
            if (!int.TryParse(WithdrawAmtField.text, out int withdrawAmount) || withdrawAmount <= 0 || withdrawAmount > totalAmount)
            {
                MainMenuController.instance.ShowMessage("Please enter valid amount to withdraw");
                return;
            }
            // Either a UPI id or an account number is enough; the IFSC code is required only when
            // an account number is given.
            if (string.IsNullOrEmpty(UPIField.text) && string.IsNullOrEmpty(AccNoField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter UPI id or Bank account number to withdraw.");
                return;
            }
            if (string.IsNullOrEmpty(AccountHolderName.text))
            {
                MainMenuController.instance.ShowMessage("Please enter account holder name.");
                return;
            }
            if (!string.IsNullOrEmpty(AccNoField.text) && string.IsNullOrEmpty(IfscField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter IFSC code.");
                return;
            }

			// The property names become the JSON keys exactly as written, so renaming one changes
			// the request; the amount goes out as the field's text, not the parsed number.
			var values = new
			{
				amount = WithdrawAmtField.text,
				acountHolder = AccountHolderName.text,
				account = AccNoField.text,
				ifsc = IfscField.text,
				upi = UPIField.text
			};


			// The reply comes back through OnServerResponseFound.
			WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.Withdraw, values.ParseIntoString(), OnServerResponseFound));
		}
        public void OnClickEvent(string eventName)
        {
            // The button sound plays for every event name, including names the switch does not
            // handle.
            SoundManager.instance.PlaySound(SoundTypes.Buttons);
            switch (eventName)
            {
                case "submit":
                    OnSubmitWithdraw();
                    break;
                case "close":
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.Withdraw, false);
                    break;
            }
        }

        public void OnServerResponseFound(ResponseData responseData)
        {
            // A request that got no usable response shows the error text and leaves the form as it
            // is.
            if (!responseData.IsResponseFound(out string error))
            {
                MainMenuController.instance.ShowMessage(error);
                return;
            }
            if (responseData.requestKey == WebRequestKey.Withdraw)
            {

                var jsonData = responseData.response.ParseIntoJsonObject();

                // On success the records are refetched and the form is cleared before the screen
                // closes; on failure the form stays filled so it can be corrected.
                if (jsonData["success"].ToString() == "1")
                {
                    MainMenuController.instance.FetchUserRecords();
                    ResetAllFields();
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.Withdraw, false);
                    MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
                }
                else
                {
                    MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
                }
                return;
            }
            Debug.LogError("unhandled server response found in WithdrawUiManager");
        }
    }
}
