/*
 * Runs the two-step add-cash flow. In the first step the user types an amount or taps a preset
 * button. In the second step the payment screen shows the UPI id and a downloaded QR image, and
 * the user enters a reference number and picks a screenshot. Confirming posts a form with the
 * amount, the numeric platform value, the reference number and the screenshot as PNG. A success
 * reply refreshes the lobby records through MainMenuController and closes the AddCash screen.
 * Every enable starts from the amount step with all inputs cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using Ludo;

namespace CasinoGames
{
    public class PaymentUiManager : MonoBehaviour
    {
        [Header("Add cash...")]
        [SerializeField] private GameObject addCashScreenObj;
        [SerializeField] private GameObject paymentScreenObj;
        [SerializeField] private InputField addAmountInputField;
        [SerializeField] private Button[] predefineAddCashBtns;
        /// <summary>
        /// Set only by the "add" event parsing the input field; preset buttons change the field
        /// text but not this value.
        /// </summary>
        private float addingAmount;
        

        [Header("Payment...")]
        [SerializeField] private Text addCashText;
        [SerializeField] private InputField referralInputField;
        [SerializeField] private Text upiText;
        [SerializeField] private GameObject RemoveIndication;
        [SerializeField] private Image _QRImage;
        private bool isPaymentScreenOn;
        [SerializeField] private Sprite UplodedScreenShot;


        private void OnEnable()
        {
            isPaymentScreenOn = false;
            TogglePaymentScreen(false);
            SetListenersToPredefineButtons();
            ResetUI();
        }

        /// <summary>
        /// The amount and payment panels are mutually exclusive. Showing the payment panel starts
        /// the QR download, clears the reference field and rewrites both amount texts from
        /// addingAmount, for example "250" and "250 Rs.".
        /// </summary>
        private void TogglePaymentScreen(bool isShow)
        {
            paymentScreenObj.SetActive(isShow);
            addCashScreenObj.SetActive(!isShow);
            if (isShow)
            {
                upiText.text = GameManager.instance.settingsData.upiId;
                WebImage.Instance.DownloadTexture(GameManager.instance.settingsData.qr_image_url,
                  (Texture2D texture) =>
                  {
                      // A null texture leaves the previous QR sprite in place; the sprite uses the
                      // whole texture with a centred pivot.
                      if (texture != null)
                      {
                          Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                          if (sprite != null)
                          {
                              _QRImage.sprite = sprite;
                          }
                      }
                  }, false);
                referralInputField.text = "";
                addAmountInputField.text = addingAmount.ToString();
                addCashText.text = addingAmount.ToString() + " Rs.";
            }
        }

        private void SetListenersToPredefineButtons()
        {
            for (int i = 0; i < predefineAddCashBtns.Length; i++)
            {
                Button _btn = predefineAddCashBtns[i];
                Text btnText = _btn.GetComponentInChildren<Text>();
                // Listeners are cleared first because OnEnable runs this every time, and the label
                // text is read when the button is clicked, not when it is wired.
                _btn.onClick.RemoveAllListeners();
                _btn.onClick.AddListener(() =>
                {
                    OnPredefineAddCashSelected(btnText.text);
                });
            }
        }

        private void OnPredefineAddCashSelected(string amount)
        {
            if (addAmountInputField != null && addCashText != null)
            {
                addAmountInputField.text = amount;
                addCashText.text = amount + " Rs.";
            }
        }

        public void LoadImageFromGallary()
        {
            NativeFunctionalityIntegration.SharedInstance.ChoosePhotoFromGallary((Sprite downloadedSprite) =>
            {
                if (downloadedSprite != null)
                {
                    OnImageLoadedSuccessfully(downloadedSprite);
                }
            });
        }

        /// <summary>
        /// A non-null image is stored and turns on the remove indicator; a null image only clears
        /// the stored screenshot.
        /// </summary>
        public void OnImageLoadedSuccessfully(Sprite imageSprite)
        {
            if (imageSprite != null)
            {
                UplodedScreenShot = imageSprite;
                CheckForIndication();
            }
            else
            {
                UplodedScreenShot = null;
            }
        }

        private void CheckForIndication()
        {
            if (UplodedScreenShot != null)
            {
                RemoveIndication.SetActive(true);
            }
            else
            {
                RemoveIndication.SetActive(false);
            }
        }

        public void RemoveUploadedImage()
        {
            UplodedScreenShot = null;
            CheckForIndication();
        }

        /// <summary>
        /// The reference number is checked before the screenshot, so with both missing only the
        /// reference message appears.
        /// </summary>
        private void OnConfirmTransaction()
        {
            if (string.IsNullOrEmpty(referralInputField.text))
            {
                MainMenuController.instance.ShowMessage("Please enter Ref No.");
                return;
            }
            if (UplodedScreenShot == null)
            {
                MainMenuController.instance.ShowMessage("Screenshot should not be empty.");
                return;
            }

        WWWForm form = new WWWForm();
        form.AddField("amount", addingAmount.ToString());
        // via is the integer value of the RuntimePlatform enum, not a name.
        form.AddField("via", ((int)Application.platform).ToString());
        form.AddField("transactionId", referralInputField.text);

        // The texture goes through DuplicateTexture before EncodeToPNG; the bytes are sent as the
        // "screenshot" form field in a form-data POST.
        byte[] screenshot = UplodedScreenShot.texture.DuplicateTexture().EncodeToPNG();
        form.AddBinaryData("screenshot", screenshot);
        
        WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.AddCash, form, ResponseOfSubmitData).SetMethodType(WebRequestMethod.PostWithFormData));
        }

        /// <summary>
        /// On success the lobby refreshes the balance and closes AddCash, then shows the server
        /// message. A failure reply shows only the message and leaves the screen open. An empty
        /// reply or transport error shows the error text from IsResponseFound.
        /// </summary>
        public void ResponseOfSubmitData(ResponseData serverResponse)
        {
            if (serverResponse.response.Length > 0 && string.IsNullOrEmpty(serverResponse.errorMessage))
            {
                JsonData jsonData = JsonMapper.ToObject(serverResponse.response);
                if (jsonData["success"].ToString() == "1")
                {
                    MainMenuController.instance.FetchUserRecords();
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.AddCash, false);
                    MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
                }
                else
                {
                    MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
                }
            }
            else
            {
                Debug.LogError("Unhandled server response found");
                serverResponse.IsResponseFound(out string error);
                MainMenuController.instance.ShowMessage(error);
            }
        }

        /// <summary>
        /// Clears the screenshot and indicator, both inputs, the amount and the display texts, and
        /// sets addingAmount to 0.
        /// </summary>
        private void ResetUI()
        {
            RemoveUploadedImage();
            addAmountInputField.text = "";
            referralInputField.text = "";
            addingAmount = 0;
            addCashText.text = "";
            upiText.text = "";
        }


        /// <summary>
        /// Posts addingAmount as a number with empty via and transactionId and no screenshot; the
        /// reply goes to ResponseOfSubmitData.
        /// </summary>
        private void AddCashOnAndroid()
        {
            var data = new
            {
                amount = addingAmount,
                via = "",
                transactionId = ""
            };

            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.AddCash, JsonUtility.ParseIntoString(data), ResponseOfSubmitData));
            }

        /// <summary>
        /// Routes button events by name; unknown names are ignored.
        /// </summary>
        public void OnClickOnButton(string _event)
        {
            switch (_event)
            {
                case "cancel":
                    ResetUI();
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.AddCash, false);
                    break;

                case "add":
                    if (string.IsNullOrEmpty(addAmountInputField.text))
                    {
                        MainMenuController.instance.ShowMessage("Please enter amount to add.");
                        break;
                    }

                    // Text that is not a number gets a message and the amount step stays.
                    if (!float.TryParse(addAmountInputField.text, out addingAmount))
                    {
                        MainMenuController.instance.ShowMessage("Please enter valid amount to add.");
                        break;
                    }
                    TogglePaymentScreen(true);
                    break;

                case "closePayment":
                    TogglePaymentScreen(false);
                    break;

                case "copy":
                    // Copies the displayed UPI id, as filled from settings when the payment panel
                    // opened, to the system clipboard.
                    GUIUtility.systemCopyBuffer = upiText.text;
                    break;

                case "confirm":
                    OnConfirmTransaction();
                    break;
                    
                default:
                    break;
            }
        }
    }
}
