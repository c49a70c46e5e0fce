/*
 * Drives the casino lobby scene. At start it shows the login or lobby screen and fills in the
 * user's name and balance. It enables rooms from the downloaded room data and the player's allowed
 * room ids, and loads the matching game scene when a room is clicked. Screens are entries in a
 * list that ToggleScreen opens or closes by their MainMenuScreens name, and every popup goes
 * through the Message screen via ShowMessage. Add cash, withdraw and logout post through
 * WebServices and share OnServerResponseFound, which on success refreshes records through a
 * retrying coroutine guarded by isRoutineRunning. The static instance set in Awake lets
 * PaymentUiManager and ReferralScript call back into this controller.
 */
#define DEBUG
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using BestHTTP;
using LitJson;
using static WebServices;
using UnityEngine.Networking;

namespace CasinoGames
{
    public class MainMenuController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and overwritten by each new lobby instance, so it always points at the most
        /// recently awakened controller.
        /// </summary>
        public static MainMenuController instance;

        /// <summary>
        /// Prefix of the footer line; OnSettingsDownloaded appends the mobile number and email,
        /// separated by a comma.
        /// </summary>
        private const string FOOTER_TEXT = "A New lobby will be updated soon!!. If you have any complaints or suggestions, Contact Us - ";
#region Serialize fields..............

        [SerializeField] private Canvas _canvas;
        [SerializeField] private GameObject _rootObject;
        /// <summary>
        /// Every lobby screen, looked up by screenName; ToggleScreen and ShowMessage search this
        /// list linearly.
        /// </summary>
        [SerializeField] private List<Screens> screens;
        [SerializeField] private UserData _userData;
        /// <summary>
        /// Room tiles; each is matched to server room data by game type and shown or hidden by
        /// type.
        /// </summary>
        [SerializeField] private List<RoomUiData> allRooms;
        [SerializeField] private List<MainGameUiData> mainGameUiData;
        [SerializeField] private GameObject loadingScreen;
        [SerializeField] private GameObject menuScreen;
        [SerializeField] private GameObject walleteDropDownObj;
        [SerializeField] private Text _headerText; 
        [SerializeField] private Text _footerText; 
        /// <summary>
        /// Amount field used on every platform except Android; _amtField2 is the Android one, and
        /// both are cleared after a successful server reply.
        /// </summary>
        [SerializeField] private InputField _amtField;
        [SerializeField] private InputField _amtField2;  
        [SerializeField] private GameObject _androidUI;
        [SerializeField] private GameObject _exeUI;
        [SerializeField] private GameObject _container;
        [SerializeField] private GameObject _mainTypeContainer;
        [SerializeField] private GameObject _backButton;

        public GameObject _depositBtn;
        public GameObject withdrawBtn;
        public GameObject inputFieldAmt;
        public GameObject adminUserUi;
        public GameObject agentUserUi;
        public GameObject inviteButton;
        #endregion


        [Header("Scroll Animation---------------------------")]
        public Text messageText;
        public float scrollSpeed = 100f;
        public RectTransform maskArea;
        private RectTransform textRect;
        private float startX;
        private float endX;
        private float textWidth;


        [SerializeField] private List<GameObject> dummyCardGamesObject;
        /// <summary>
        /// True while WaitAndFetchUserRecords is active, so FetchUserRecords never starts a second
        /// copy.
        /// </summary>
        private bool isRoutineRunning;
        /// <summary>
        /// Tracks the wallet dropdown's visibility; it starts false, so the first toggle opens the
        /// dropdown.
        /// </summary>
        private bool isShowWalletMenu;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            // Start order matters: the menu is hidden, the loading screen is shown and every room
            // is disabled first. OnRoomDetailsDownloaded then hides the loading screen as soon as
            // room data is available, whether it is already cached here or arrives later.
            ToggleMenuScreen(false);            
            loadingScreen.SetActive(true);
            for (int i = 0; i < allRooms.Count; i++)
            {
                allRooms[i].SetAdminActiveStatus(false);
            }
            SoundManager.instance.ToggleAudio(true);
            Camera.main.orthographic = false;
            AdjustCanvas();

            // Rooms downloaded before this scene loaded are applied at once, so returning from a
            // game does not wait on a new download.
            if (GameManager.instance.GetDownloadedRooms() != null && GameManager.instance.GetDownloadedRooms().Count > 0)
            {
                OnRoomDetailsDownloaded(GameManager.instance.GetDownloadedRooms());
            }

            // The login screen is forced when the user is not logged in or when GameManager asks
            // for it once; the flag is cleared so later visits go straight to the lobby.
            if (!PlayerDataManager.IS_LOGED_IN || GameManager.instance.isShowLoginScreenAtStartup)
            {
                ToggleScreen(MainMenuScreens.Login, true, true);
                GameManager.instance.isShowLoginScreenAtStartup = false;
            }
            else
            {
                ToggleScreen(MainMenuScreens.Lobby, true, true);
                _userData.UpdateData(PlayerDataManager.GetPlayerData());
                FetchUserRecords();
            }

            // A non-empty mobile number is taken as the sign that settings are already downloaded,
            // so the header and footer can be filled now.
            if (!string.IsNullOrEmpty(GameManager.instance.settingsData.mobile))
            {
                OnSettingsDownloaded();
            }

            _amtField.text = "";
            ToggleDepositBtn();

            textRect = messageText.GetComponent<RectTransform>();
            // Forces a layout pass so that preferredWidth, read next, reflects the current message
            // text.
            Canvas.ForceUpdateCanvases();
            textWidth = messageText.preferredWidth;
            // The text starts just off the right edge of the mask (x = mask width) and is reset
            // there once it has moved fully past the left edge (x = -text width).
            startX = maskArea.rect.width;
            endX = -textWidth;
            textRect.anchoredPosition = new Vector2(startX, textRect.anchoredPosition.y);
        }


        /// <summary>
        /// Picks the buttons from the player's createdBy value. Any value other than "Admin" gets
        /// deposit, withdraw and the amount field. "Admin" gets the admin panel and the invite
        /// button, and "Agent" gets the agent panel. For example, "Agent" shows deposit, withdraw,
        /// the amount field and the agent panel, and hides the admin panel and invite.
        /// </summary>
        public void ToggleDepositBtn()
        {
            if (PlayerDataManager.GetPlayerData().createdBy != "Admin") GetDepositBtn().SetActive(true);
            else GetDepositBtn().SetActive(false);

            if (PlayerDataManager.GetPlayerData().createdBy != "Admin") withdrawBtn.SetActive(true);
            else withdrawBtn.SetActive(false);

            if (PlayerDataManager.GetPlayerData().createdBy != "Admin") inputFieldAmt.SetActive(true);
            else inputFieldAmt.SetActive(false);  

            if (PlayerDataManager.GetPlayerData().createdBy == "Admin") adminUserUi.SetActive(true);
            else adminUserUi.SetActive(false);

            if (PlayerDataManager.GetPlayerData().createdBy == "Agent") agentUserUi.SetActive(true);
            else agentUserUi.SetActive(false);

            if (PlayerDataManager.GetPlayerData().createdBy == "Admin") inviteButton.SetActive(true);
            else inviteButton.SetActive(false);
        }

        public GameObject GetDepositBtn()
        {
            return _depositBtn;
        }

        public void OnUserDataUpdatedFromAdmin()
        {
            Debug.Log("balance updated = " + PlayerDataManager.GetPlayerData().totalWallet);
            _userData.UpdateData(PlayerDataManager.GetPlayerData());
        }

        /// <summary>
        /// Validates and posts an add-cash request. The Android field is used on Android and
        /// _amtField elsewhere. The amount is sent as the raw text, with empty via and
        /// transactionId, and the reply goes to OnServerResponseFound.
        /// </summary>
        public void AddCashOnAndroid()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (string.IsNullOrEmpty(_amtField2.text))
                {
                    ShowMessage("Please enter amount");
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(_amtField.text))
                {
                    ShowMessage("Please enter amount");
                    return;
                }
            }

            var data = new
            {
                amount = (Application.platform == RuntimePlatform.Android) ? _amtField2.text : _amtField.text,
                via = "",
                transactionId = ""
            };

            WebServices.instance.SendWebRequest(
                RequestParameters.PostRequest(WebRequestKey.AddCash, JsonUtility.ParseIntoString(data), OnServerResponseFound));
        }



        public void OnSubmitWithdraw()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                if (string.IsNullOrEmpty(_amtField2.text))
                {
                    ShowMessage("Please enter amount");
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(_amtField.text))
                {
                    ShowMessage("Please enter amount");
                    return;
                }
            }

            // A decimal or a large amount is read as it is; double.Parse throws on text that is
            // not a number.
            double userInputAmt = 0;
            if (Application.platform == RuntimePlatform.Android)
            {
                userInputAmt = double.Parse(_amtField2.text);
            }
            else
            {
                userInputAmt = double.Parse(_amtField.text);
            }
            // The check is strict, so an amount equal to the whole balance is allowed; for
            // example, a balance of 500 accepts 500 and rejects 500.01.
            if (userInputAmt > PlayerDataManager.GetPlayerData().totalWallet)
            {
                ShowMessage("Entered amount is greater than available balance");
                return;
            }

            // The amount is sent as the text the user typed, not the parsed double, and the bank
            // and UPI details are empty strings.
            var data = new
            {
                amount = Application.platform == RuntimePlatform.Android ? _amtField2.text : _amtField.text,
                withdrawType = "",
                bankName = "",
                upi = "",
                acNo = ""
            };

            WebServices.instance.SendWebRequest(
                RequestParameters.PostRequest(WebRequestKey.Withdraw, JsonUtility.ParseIntoString(data), OnServerResponseFound));
        }

        /// <summary>
        /// Shared reply handler for add cash, withdraw and logout. A non-empty reply with no error
        /// clears both amount fields and shows the server's message. Only a "success" value of "1"
        /// also refreshes balance and rooms through FetchUserRecords.
        /// </summary>
        public void OnServerResponseFound(ResponseData serverResponse)
        {
            if (serverResponse.response.Length > 0 && string.IsNullOrEmpty(serverResponse.errorMessage))
            {
                _amtField.text = "";
                _amtField2.text = "";

                JsonData jsonData = JsonMapper.ToObject(serverResponse.response);
                if (jsonData["success"].ToString() == "1")
                {
                    FetchUserRecords();
                    ShowMessage(jsonData["message"].ToString());
                }
                else
                {
                    ShowMessage(jsonData["message"].ToString());
                }
            }
            else
            {
                ShowMessage("Unhandled server response found");
            }
        }

        public void OnSettingsDownloaded()
        {
            _headerText.text = GameManager.instance.settingsData.depositWithdrawMsg;
            _footerText.text = FOOTER_TEXT + GameManager.instance.settingsData.mobile + "," + GameManager.instance.settingsData.email;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                PlayerDataManager.FetchUserBalance(null);
            }

            // Width is re-read each frame, so a changed message still scrolls fully off before
            // wrapping; startX is fixed at Start. For example, with a mask 800 wide, text 400 wide
            // and speed 100, one pass covers 1200 units in 12 seconds.
            textWidth = messageText.preferredWidth;
            endX = -textWidth;
            textRect.anchoredPosition += Vector2.left * scrollSpeed * Time.deltaTime;

            if (textRect.anchoredPosition.x <= endX)
            {
                textRect.anchoredPosition = new Vector2(startX, textRect.anchoredPosition.y);
            }
        }

        public void OpenChangePasswordScreen()
        {
            ToggleScreen(MainMenuScreens.ChangePassword, true);
            ToggleMenuScreen(false);
        }

        /// <summary>
        /// Starts a balance refresh only when none is running; a second call made during a refresh
        /// is dropped, not queued.
        /// </summary>
        public void FetchUserRecords()
        {
            if (!isRoutineRunning)
            {
                StartCoroutine(WaitAndFetchUserRecords());
            }
        }
        /// <summary>
        /// Repeats balance fetches until one succeeds, with no limit on tries. Each try waits until
        /// the callback has run. A failed try goes again after the end of the frame. A successful
        /// one updates the name and balance UI and the room availability inside the callback.
        /// </summary>
        private IEnumerator WaitAndFetchUserRecords()
        {
            bool isSuccess = false;
            isRoutineRunning = true;
            while (!isSuccess)
            {
                bool isResponseFound = false;
                PlayerDataManager.FetchUserBalance((double updatedBalalance, bool m_isSuccess) =>
                {
                    isResponseFound = true;
                    isSuccess = m_isSuccess;
                    if (m_isSuccess)
                    {
                        isRoutineRunning = false;
                        _userData.UpdateData(PlayerDataManager.GetPlayerData());
                        UpdateRooms();
                    }
                });

                yield return new WaitUntil(() => isResponseFound);

                yield return new WaitForEndOfFrame();
            }
            isRoutineRunning = false;
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// A room is enabled for the user when the allowed id list holds -1, meaning every room, or
        /// holds the integer value of the room's gameType. For example, ids [3, 7] enable only
        /// rooms whose gameType casts to 3 or 7.
        /// </summary>
        public void UpdateRooms()
        {
            List<int> availableRoomIds = PlayerDataManager.GetPlayerData().availableRoomIds;
            bool isAllRoomAvailable = availableRoomIds.Contains(-1);

            for (int i = 0; i < allRooms.Count; i++)
            {
                allRooms[i].SetUserActiveStatus(isAllRoomAvailable || availableRoomIds.Contains((int)allRooms[i].gameType));
            }
        }

        /// <summary>
        /// Stretches only the root object's x scale to the screen's aspect ratio, measured against
        /// a 1366x768 reference; y and z come unchanged from the canvas scale. With a canvas x
        /// scale of 1, a 1920x1080 screen gives about 1.0, and a 2400x1080 screen gives 1 / 1.7786
        /// * 2.2222, about 1.25.
        /// </summary>
        private void AdjustCanvas()
        {
            _canvas.worldCamera = Camera.main;
            Vector3 rootObjScale = _canvas.transform.localScale;
            float originalAspectRatio = 1366f / 768f;
            float currentAspectRatio = (float)Screen.width / Screen.height;
            float extraScaleMultiple = (rootObjScale.x / originalAspectRatio);
            rootObjScale.x = extraScaleMultiple * currentAspectRatio;            
            _rootObject.transform.localScale = rootObjScale;
        }

        /// <summary>
        /// Connects the socket, then shows the lobby with every other screen closed and refreshes
        /// the name, balance and rooms from the player data already stored.
        /// </summary>
        public void OnLoginSuccess()
        {
            SocketController.instance.Init();
            ToggleScreen(MainMenuScreens.Lobby, true, true);
            _userData.UpdateData(PlayerDataManager.GetPlayerData());
            UpdateRooms();
        }

        public void OnApplicationPause(bool pause)
        {
            // Runs only when the app resumes (pause false), re-downloading room details and the
            // balance.
            if (!pause)
            {
                GameManager.instance.DownloadRoomDetails();
                PlayerDataManager.FetchUserBalance(null);
            }
        }

        public void OnClickOnCloseButton()
        {
            GameManager.instance.CloseApplication();
        }

        public void ToggleMenuScreen(bool isShow)
        {
            menuScreen.SetActive(isShow);
        }

        /// <summary>
        /// Called at Start with cached rooms and again on each new download. All rooms are first
        /// disabled on the admin side. Then each active server room enables the first tile whose
        /// game type equals its subType and wires that tile's click to OnClickOnRoom. Tiles with no
        /// active match stay disabled.
        /// </summary>
        public void OnRoomDetailsDownloaded(List<RoomData> roomData)
        {
            loadingScreen.SetActive(false);
            for (int i = 0; i < allRooms.Count; i++)
            {
                allRooms[i].SetAdminActiveStatus(false);
            }


            foreach (var item in mainGameUiData)
            {
                // AssignClickListner clears old listeners, so repeated downloads leave each
                // category button with one handler. That handler opens the games container and
                // back button, then filters rooms by the item's type.
                item.AssignClickListner(() =>
                {
                    _mainTypeContainer.SetActive(false);
                    _container.SetActive(true);
                    _backButton.SetActive(true);
                    ActivateGamesByType(item.gameType);
                });
            }


            for (int i = 0; i < roomData.Count; i++)
            {
                RoomData data = roomData[i];
                if (data.IsRoomActive())
                {
                    RoomUiData uiData = allRooms.Where(x => x.GetGameType() == data.subType).FirstOrDefault();
                    if (uiData != null)
                    {
                        uiData.SetAdminActiveStatus(true);
                        uiData.AssignClickListner(OnClickOnRoom, data);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes every room tile. Parents of rooms in other categories are hidden, and rooms of
        /// the chosen type are not hidden here. The placeholder card-game objects show only for
        /// CardGames.
        /// </summary>
        public void ActivateGamesByType(MainGameType _mainGameType)
        {
            foreach (RoomUiData roomdata in allRooms)
            {
                roomdata.UpdateRoomStatus();
                if (roomdata.mainGameType != _mainGameType)
                {
                    roomdata.parentObject.SetActive(false);
                }
            }

            foreach (var item in dummyCardGamesObject)
            {
                item.SetActive(_mainGameType == MainGameType.CardGames);
            }
        }

        /// <summary>
        /// Stores the room as the current room and requests a balance refresh with no callback,
        /// then loads the scene for the room's subType.
        /// </summary>
        public void OnClickOnRoom(RoomData roomData)
        {
            SoundManager.instance.ToggleAudio(true);

            GameManager.instance.SetCurrentRoomData(roomData);
            PlayerDataManager.FetchUserBalance(null);
            // isGreenTable is cleared first, so only the GreenTable case leaves it true.
            // GreenTable and RouletteTimerManualMode both load the RouletteTimer scene and differ
            // only in the flag each one sets.
            GameManager.instance.GetCurrentRoomData().isGreenTable = false;
            switch (roomData.subType)
            {
                case GameTypes.FunTargetTimer:
                    GameManager.instance.LoadScene(Scenes.FunTargetTimer);
                    break;

                case GameTypes.FunTarget:
                    GameManager.instance.LoadScene(Scenes.FunTarget);
                    break;

                case GameTypes.Spin2WinProTimer:
                    GameManager.instance.LoadScene(Scenes.Spin2WinProTimer);
                    break;

                case GameTypes.AmericanRoulette:

                    GameManager.instance.LoadScene(Scenes.AmericanRoulette);
                    break;

                case GameTypes.AB_Spin:

                    GameManager.instance.LoadScene(Scenes.AB_Spin);
                    break;


                case GameTypes.RouletteTimer:

                    GameManager.instance.LoadScene(Scenes.RouletteTimer);
                    break;
                case GameTypes.GreenTable:
      
                    GameManager.instance.GetCurrentRoomData().isGreenTable = true;
                    GameManager.instance.LoadScene(Scenes.RouletteTimer);
                    break;

                case GameTypes.RouletteTimerManualMode:
                    GameManager.instance.GetCurrentRoomData().isManualMode = true;
                    GameManager.instance.LoadScene(Scenes.RouletteTimer);
                    break;

                case GameTypes.FunCasino:

                    GameManager.instance.LoadScene(Scenes.FunCasino);
                    break;

                case GameTypes.GoldenJackpot:

                    GameManager.instance.LoadScene(Scenes.GoldenJackpot);
                    break;

                case GameTypes.AndarBahar:

                    GameManager.instance.LoadScene(Scenes.AndarBahar);
                    break;

                case GameTypes.BullRace:

                    GameManager.instance.LoadScene(Scenes.BullRace);
                    break;

                case GameTypes.CarRace:

                    GameManager.instance.LoadScene(Scenes.CarRace);
                    break;

                case GameTypes.PingPong:

                    GameManager.instance.LoadScene(Scenes.PingPong);
                    break;

                case GameTypes.Ludo:
                     
                    // Ludo is loaded by scene name directly through SceneManager, not through
                    // GameManager.LoadScene.
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Ludo");
                    break;

                default:
                    Debug.LogError("Unhandled request found = " + roomData.gameType);
                    break;
            }
        }

        /// <summary>
        /// Every other screen is closed when isCloseOtherScreens is set.
        /// </summary>
        public void ToggleScreen(MainMenuScreens screenName, bool isShow, bool isCloseOtherScreens = false, object parameters = null)
        {
            // Without isCloseOtherScreens the loop stops at the first matching screen and leaves
            // the others as they are. With it, the loop runs to the end so every non-matching
            // screen is deactivated.
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].screenName == screenName)
                {
                    screens[i].screenObject.SetActive(isShow);

                    if (screenName == MainMenuScreens.AppDownload)
                    {
                        // The cast throws when parameters is a non-null object of any other type,
                        // so AppDownload callers must pass an UpdateAppParameters or null.
                        Debug.Log("main menu parameters = " + JsonUtility.ParseIntoString((UpdateAppParameters)parameters));
                        screens[i].screenObject.GetComponent<AppUpdateManager>().DownloadApp(parameters);
                    }
                    if (!isCloseOtherScreens)
                    {
                        break;
                    }
                }
                else
                {
                    if (isCloseOtherScreens)
                    {
                        screens[i].screenObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// One-button popup. If the list holds no Message screen or its object is null, nothing is
        /// shown and callBack never runs.
        /// </summary>
        public void ShowMessage(string message, Action callBack = null, string okButtonText = "Ok")
        {
            Screens screen = screens.Where(x => x.screenName == MainMenuScreens.Message).FirstOrDefault();
            if (screen != null && screen.screenObject != null)
            {
                screen.screenObject.SetActive(true);
                screen.screenObject.GetComponent<MessageScript>().ShowSingleButtonPopUp(message, callBack, okButtonText);
            }
        }
        /// <summary>
        /// Two-button version of the popup, with the same silent no-op when no Message screen
        /// exists.
        /// </summary>
        public void ShowMessage(string message, Action yesButton, Action noButton, string yesButtonText = "Yes", string noButtonText = "No")
        {
            Screens screen = screens.Where(x => x.screenName == MainMenuScreens.Message).FirstOrDefault();
            if (screen != null && screen.screenObject != null)
            {
                screen.screenObject.SetActive(true);
                screen.screenObject.GetComponent<MessageScript>().ShowDualButtonPopUp(message, yesButton, noButton, yesButtonText, noButtonText);
            }
        }

        /// <summary>
        /// Room availability is refreshed on every call, blocked or not. A blocked account gets a
        /// popup whose Ok button calls CloseApplicationInLoop, and the method returns true.
        /// </summary>
        public bool CheckIfUserAccountBlock()
        {
            UpdateRooms();

            if (PlayerDataManager.GetPlayerData().isAccountBlock)
            {
                ShowMessage("Your account is blocked by admin, please contact with admin to unlock your account", () =>
                {
                    GameManager.instance.CloseApplicationInLoop();
                }, "Ok");
                return true;
            }
            return false;
        }

        private void ToggleWalletMenu()
        {
            isShowWalletMenu = !isShowWalletMenu;
            walleteDropDownObj.SetActive(isShowWalletMenu);
        }


        [Serializable]
        public class Screens
        {
            public MainMenuScreens screenName;
            public GameObject screenObject;
        }

        [Serializable]
        public class UserData
        {
            public Text userName;
            public Text balanceText;

            public void UpdateData(PlayerPersonalData pData)
            {
                userName.text = pData.userName;
                // Also copies the player's referral coins into GameManager.total_referral_amount,
                // which ReferralScript displays and checks before a claim.
                balanceText.text = BetUtility.ShowBalanceFormat(pData.totalWallet);
                GameManager.instance.total_referral_amount = pData.referralCoins;
            }
        }


        /// <summary>
        /// The recharge, withdraw and referral events first toggle the wallet dropdown and then
        /// open their screen without closing the others.
        /// </summary>
        public void OnClickOnButton(string _event)
        {
            switch (_event)
            {
                case "wallet":
                    ToggleWalletMenu();
                    break;

                case "recharge":
                    ToggleWalletMenu();
                    ToggleScreen(MainMenuScreens.AddCash, true);
                    break;

                case "withdraw":
                    ToggleWalletMenu();
                    ToggleScreen(MainMenuScreens.Withdraw, true);
                    break;

                case "referral":
                    ToggleWalletMenu();
                    ToggleScreen(MainMenuScreens.Referral, true);
                    break;

                case "share":
                    Debug.LogError("invit elink------------" + GameManager.instance.refferLink);
                    // The shared text is the referral link directly followed by the player's
                    // referral code, with no separator.
                    string sharedText = GameManager.instance.refferLink + PlayerDataManager.GetPlayerData().referralCode;
                    NativeFunctionalityIntegration.SharedInstance.ShareText(sharedText);
                    break;

                case "logout":
                    {
                        // The logout request is sent, but the login screen opens and the socket
                        // disconnects right away, without waiting for the reply. The reply's
                        // message is later shown by OnServerResponseFound.
                        WebServices.instance.SendWebRequest(
                            RequestParameters.PostRequest(WebRequestKey.LogOut, "{}", OnServerResponseFound));
                    }
                    ToggleScreen(MainMenuScreens.Login, true, true);
                    if (SocketController.instance != null)
                    {
                        SocketController.instance.DisconnectSocket();
                    }
                    break;

                default:
                    Debug.LogError("Unhandled event occured : " + _event);
                    break;
            }
        }
    }
}
