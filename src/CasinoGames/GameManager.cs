/*
 * Keeps app-wide state on an object that survives scene loads: the server settings, the downloaded
 * room list, the room picked and the scene loaded. After login, three requests go out for
 * settings, rooms and the referral link. Each answer passes through ExtractSuccessData, which logs
 * and drops failed or refused answers. Settings reach whichever lobby or table is open, both when
 * downloaded and when the socket pushes them through OnSocketValueChanged. They are handed over
 * again once a table scene has loaded, because its InGameManager exists only after LoadScene
 * returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CasinoGames
{
    /// <summary>
    /// Lives on the persistent object for the whole run: server settings, the room list, the room
    /// picked in the lobby, scene loading and admin pushes from the socket.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if more than one GameManager wakes, the last one wins.
        /// </summary>
        public static GameManager instance;

        /// <summary>
        /// Seconds between quit attempts once the application has to close.
        /// </summary>
        private const float QUIT_RETRY_DELAY = 1f;

        /// <summary>
        /// Holds default values until the first settings answer arrives; each later answer or push
        /// replaces the whole object.
        /// </summary>
        public SettingsData settingsData = new SettingsData();
        public bool isShowLoginScreenAtStartup;
        /// <summary>
        /// Set from the player's referralCoins whenever the socket pushes user data.
        /// </summary>
        public double total_referral_amount;
        /// <summary>
        /// Stays empty until the referral link answer succeeds.
        /// </summary>
        public string refferLink = "";

        /// <summary>
        /// Null until the first room answer succeeds; each answer replaces the list.
        /// </summary>
        private List<RoomData> _downloadedRooms;
        /// <summary>
        /// Starts as a blank room, so reads made before the lobby picks one find default fields
        /// instead of null.
        /// </summary>
        private RoomData _currentRoomData = new RoomData();
        private Scenes _currentScene = Scenes.MainMenu;

        private void Awake()
        {
            instance = this;
            // Keeps this object, and all the state above, alive through every LoadScene.
            DontDestroyOnLoad(gameObject);
            PlayerDataManager.Load();
        }

        /// <summary>
        /// The three requests are sent without waiting for one another; their answers can arrive in
        /// any order, and each one is handled on its own.
        /// </summary>
        public void OnLoginSuccess()
        {
            DownloadSettings();
            DownloadRoomDetails();
            DownloadInviteLink();
        }

        #region Downloads

        private void DownloadSettings()
        {
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetSettings, "{}", (ResponseData responseData) =>
            {
                JsonData data = ExtractSuccessData(responseData);
                if (data != null)
                {
                    OnSettingsFound(JsonUtility.ParseIntoObject<SettingsData>(data.ToJson()));
                }
            }));
        }

        /// <summary>
        /// Public so the lobby can ask again. The lobby is told only if it is open when the answer
        /// arrives; otherwise the rooms wait in _downloadedRooms for GetDownloadedRooms.
        /// </summary>
        public void DownloadRoomDetails()
        {
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetRoomDetails, "{}", (ResponseData responseData) =>
            {
                JsonData data = ExtractSuccessData(responseData);
                if (data != null)
                {
                    _downloadedRooms = JsonUtility.ParseIntoObject<List<RoomData>>(data.ToJson());
                    if (MainMenuController.instance != null)
                    {
                        MainMenuController.instance.OnRoomDetailsDownloaded(_downloadedRooms);
                    }
                }
            }));
        }

        private void DownloadInviteLink()
        {
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.ReferralLink, "{}", (ResponseData responseData) =>
            {
                JsonData data = ExtractSuccessData(responseData);
                if (data != null)
                {
                    refferLink = data["link"].ToString();
                }
            }));
        }

        /// <summary>
        /// The "data" of a successful answer, or null after logging why there is none.
        /// </summary>
        private JsonData ExtractSuccessData(ResponseData responseData)
        {
            // Two failures are logged with the request key: no answer at all, with its error, or
            // an answer whose success flag is false, with the server's message.
            if (!responseData.IsResponseFound(out string error))
            {
                Debug.LogError(responseData.requestKey + " failed : " + error);
                return null;
            }
            JsonData jsonData = JsonUtility.ParseIntoJsonObject(responseData.response);
            if (!JsonUtility.IsSuccess(jsonData))
            {
                Debug.LogError(responseData.requestKey + " refused : " + JsonUtility.GetMessage(jsonData));
                return null;
            }
            return JsonUtility.ExtractData(jsonData);
        }

        /// <summary>
        /// New settings go to the lobby texts and the open table; a newer app version opens the
        /// download screen.
        /// </summary>
        private void OnSettingsFound(SettingsData newSettings)
        {
            // Stored before anyone is told, so the lobby and the table read the new values.
            settingsData = newSettings;
            HandSettingsToTable();
            if (MainMenuController.instance != null)
            {
                MainMenuController.instance.OnSettingsDownloaded();
                // The version check runs only while the lobby is open; at a table, a newer version
                // opens the download screen only when settings arrive again with the lobby open.
                if (!Ludo.UtilityScript.IsAppUpToDate(settingsData.appVersion))
                {
                    MainMenuController.instance.ToggleScreen(MainMenuScreens.AppDownload, true, false,
                        new UpdateAppParameters { appVersion = settingsData.appVersion, appUrl = settingsData.appUrl });
                }
            }
        }

        private void HandSettingsToTable()
        {
            // Does nothing in the lobby; LoadScene hands the settings over once a table has
            // loaded.
            if (InGameManager.instance != null)
            {
                InGameManager.instance.settingsData = settingsData;
            }
        }

        #endregion

        #region Rooms and scenes

        public List<RoomData> GetDownloadedRooms()
        {
            return _downloadedRooms;
        }

        public void SetCurrentRoomData(RoomData roomData)
        {
            _currentRoomData = roomData;
        }

        public RoomData GetCurrentRoomData()
        {
            return _currentRoomData;
        }

        public Scenes GetCurrentScene()
        {
            return _currentScene;
        }

        /// <summary>
        /// The scene is recorded before loading, so code that starts in the new scene, such as the
        /// wheel's Start, reads the right one.
        /// </summary>
        public void LoadScene(Scenes scene)
        {
            _currentScene = scene;
            SceneManager.LoadScene(scene.ToString());
            if (scene != Scenes.MainMenu)
            {
                StartCoroutine(WaitAndHandSettingsToTable());
            }
        }

        /// <summary>
        /// A scene loads at the end of the frame, so the table's InGameManager exists only later.
        /// </summary>
        private IEnumerator WaitAndHandSettingsToTable()
        {
            // Checks once per frame and keeps waiting for as long as no InGameManager exists.
            yield return new WaitUntil(() => InGameManager.instance != null);
            HandSettingsToTable();
        }

        #endregion

        /// <summary>
        /// Each call creates a new "Timer" object in the current scene; nothing here destroys it.
        /// </summary>
        public TimerScript SpawnTimer()
        {
            return new GameObject("Timer").AddComponent<TimerScript>();
        }

        public void CloseApplication()
        {
            Application.Quit();
        }

        /// <summary>
        /// Keeps asking to quit, for platforms that ignore a single request (blocked account,
        /// maintenance).
        /// </summary>
        public void CloseApplicationInLoop()
        {
            // Reschedules itself every QUIT_RETRY_DELAY seconds until the application ends;
            // nothing here cancels it.
            Application.Quit();
            Invoke(nameof(CloseApplicationInLoop), QUIT_RETRY_DELAY);
        }

        /// <summary>
        /// Socket "update-event": {type:"user", data:player} or {type:"settings", data:settings}.
        /// </summary>
        public void OnSocketValueChanged(string json)
        {
            // The message must carry "type" and "data"; data is turned back into a JSON string so
            // each case can parse it into its own type.
            JsonData jsonData = JsonUtility.ParseIntoJsonObject(json);
            string type = jsonData["type"].ToString();
            string data = jsonData["data"].ToJson();
            switch (type)
            {
                case "user":
                    PlayerDataManager.UpdatePlayerData(JsonUtility.ParseIntoObject<PlayerPersonalData>(data));
                    // Read after the update, so this field holds the referral coins that were just
                    // pushed.
                    total_referral_amount = PlayerDataManager.GetPlayerData().referralCoins;
                    if (MainMenuController.instance != null)
                    {
                        // The lobby first refreshes its view, then checks whether the push blocked
                        // the account.
                        MainMenuController.instance.OnUserDataUpdatedFromAdmin();
                        MainMenuController.instance.CheckIfUserAccountBlock();
                    }
                    // If both a lobby and a table exist, both are told.
                    if (BetHandller.instance != null)
                    {
                        BetHandller.instance.OnUserBalanceUpdatedFromAdmin();
                    }
                    break;

                case "settings":
                    // Takes the same path as downloaded settings, so a push also reaches the table
                    // and can open the download screen.
                    OnSettingsFound(JsonUtility.ParseIntoObject<SettingsData>(data));
                    break;

                default:
                    Debug.LogError("Unhandled update event found = " + type);
                    break;
            }
        }
    }

    /// <summary>
    /// Server settings from /game/getSetting.
    /// </summary>
    [Serializable]
    public class SettingsData
    {
        public string mobile;
        public string email;
        public string depositWithdrawMsg;
        public string upiId;
        public string qr_image_url;
        public float withdrawDeductPercent;
        public bool isAppUnderMaintenance;
        public string maintenanceModeDesc;
        public string appVersion;
        public string appUrl;
    }

    /// <summary>
    /// One room from /game/getRoomsDetails; isManualMode and isGreenTable are set by the lobby.
    /// </summary>
    [Serializable]
    public class RoomData
    {
        /// <summary>
        /// Sent as roomId in the history requests.
        /// </summary>
        public int roulleteRoomId;
        public GameTypes gameType;
        public GameTypes subType;
        public bool isActive;
        public bool isTakeBet;
        public double max_bet_on_single_number;
        public double max_bet_on_outer_number;
        public int min_bet_on_outer;

        public bool isManualMode;
        public bool isGreenTable;

        public bool IsRoomActive()
        {
            return isActive;
        }

        public bool IsTakeBetMode()
        {
            return isTakeBet;
        }
    }

    /// <summary>
    /// Values are the server's room ids (compared with PlayerPersonalData.availableRoomIds).
    /// </summary>
    public enum GameTypes
    {
        FunTargetTimer = 1,
        FunTarget = 2,
        Spin2WinProTimer = 3,
        AmericanRoulette = 4,
        AB_Spin = 5,
        RouletteTimer = 6,
        GreenTable = 7,
        FunCasino = 9,
        GoldenJackpot = 10,
        AndarBahar = 11,
        BullRace = 12,
        CarRace = 13,
        PingPong = 14,
        Ludo = 15,
        RouletteTimerManualMode = 36
    }

    public enum MainGameType
    {
        RouletteGames,
        FunGames,
        CardGames,
        RaceGames
    }

    /// <summary>
    /// Scene names; LoadScene loads each by its name.
    /// </summary>
    public enum Scenes
    {
        MainMenu,
        FunTargetTimer,
        FunTarget,
        Spin2WinProTimer,
        AmericanRoulette,
        AB_Spin,
        RouletteTimer,
        FunCasino,
        GoldenJackpot,
        AndarBahar,
        BullRace,
        CarRace,
        PingPong
    }

    public enum MainMenuScreens
    {
        Login,
        Lobby,
        ChangePassword,
        AppDownload,
        Message,
        AddCash,
        Withdraw,
        Referral
    }
}
