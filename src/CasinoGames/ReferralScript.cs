/*
 * Shows the player's referral point balance from GameManager.total_referral_amount, first from the
 * cached value and again after a successful balance fetch. Submitting claims the points only when
 * that value is positive. A claim reply with "success" equal to 1 refreshes lobby records and
 * closes the Referral screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class ReferralScript : MonoBehaviour
    {

        public Text TxtAmount;
        private void OnEnable()
        {
            TxtAmount.text = "You have <color=green>"+GameManager.instance.total_referral_amount + "</color> point balance";
            // The text is rewritten from the same GameManager field after the fetch, so it changes
            // only if that field was updated meanwhile.
            PlayerDataManager.FetchUserBalance((double updatedBalalance, bool isSuccess) =>
            {
                if (isSuccess)
                {
                    TxtAmount.text = "You have <color=green>" + GameManager.instance.total_referral_amount + "</color> point balance";
                }
            });
        }

        private void ClaimReferralAmount()
        {
            if (GameManager.instance.total_referral_amount > 0)
            {
                Debug.LogError("Referral Amount....." + GameManager.instance.total_referral_amount);
                WebServices.instance.SendWebRequest(
                    RequestParameters.PostRequest(WebRequestKey.UpdateReferralAmount, "{}", (ResponseData responseData) =>
                    { 
                        // A reply carrying an error message is dropped with no popup, and so is
                        // any "success" code other than 1.
                        if (!string.IsNullOrEmpty(responseData.errorMessage)) return;
                        var data = LitJson.JsonMapper.ToObject(responseData.response);
                        var successCode = int.Parse(data["success"].ToString());
                        if (successCode == 1)
                        {
                            MainMenuController.instance.FetchUserRecords();
                            MainMenuController.instance.ToggleScreen(MainMenuScreens.Referral, false);
                        }

                    }));
            }
            else
            {
                MainMenuController.instance.ShowMessage("You don't have referral point balance to claim.");
            }
        }

        public void OnClickEvent(string eventName)
        {
            // The button sound plays for every event, including unknown ones.
            SoundManager.instance.PlaySound(SoundTypes.Buttons);
            switch (eventName)
            {
                case "submit":
                    ClaimReferralAmount();
                    break;

                case "closeScreen":
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.Referral, false);
                    break;

                default:
                    break;
            }
        }
    }
}
