using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// The logged-in player, cached in memory and kept in PlayerPrefs as JSON so remember-me
    /// survives a restart.
    /// </summary>
    public static class PlayerDataManager
    {
        private const string PLAYER_DATA_KEY = "PlayerData";
        /// <summary>
        /// Seconds before a balance fetch made while logged out answers "not found".
        /// </summary>
        private const float LOGGED_OUT_ANSWER_DELAY = 1f;

        public static bool IS_LOGED_IN;
        private static PlayerPersonalData _playerData;

        public static PlayerPersonalData GetPlayerData()
        {
            if (_playerData == null)
            {
                Load();
            }
            return _playerData;
        }

        /// <summary>
        /// The Ludo code reads the player's user id from here.
        /// </summary>
        public static PlayerPersonalData GetPlayerGameDetails()
        {
            return GetPlayerData();
        }

        public static void SetPlayerData(PlayerPersonalData playerData)
        {
            _playerData = playerData;
        }

        public static void Save()
        {
            PlayerPrefs.SetString(PLAYER_DATA_KEY, JsonUtility.ParseIntoString(GetPlayerData()));
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Reads the stored player at application start; nobody is logged in until a login succeeds.
        /// </summary>
        public static void Load()
        {
            IS_LOGED_IN = false;
            _playerData = PlayerPrefs.HasKey(PLAYER_DATA_KEY)
                ? JsonUtility.ParseIntoObject<PlayerPersonalData>(PlayerPrefs.GetString(PLAYER_DATA_KEY))
                : new PlayerPersonalData();
        }

        public static void OnLoginSuccess()
        {
            IS_LOGED_IN = true;
        }

        /// <summary>
        /// Forgets the session; a remembered user name and password stay for the login screen.
        /// </summary>
        public static void Logout()
        {
            PlayerPersonalData loggedOutData = new PlayerPersonalData();
            if (GetPlayerData().isRememberMe)
            {
                loggedOutData.isRememberMe = true;
                loggedOutData.userName = GetPlayerData().userName;
                loggedOutData.password = GetPlayerData().password;
            }
            _playerData = loggedOutData;
            IS_LOGED_IN = false;
            Save();
        }

        /// <summary>
        /// Takes the values the server owns (wallet, referral points, blocks, allowed rooms) into the
        /// cached player, keeping the client-only fields.
        /// </summary>
        public static void UpdatePlayerData(PlayerPersonalData serverData)
        {
            PlayerPersonalData playerData = GetPlayerData();
            playerData.totalWallet = serverData.totalWallet;
            playerData.referralCoins = serverData.referralCoins;
            playerData.isAccountBlock = serverData.isAccountBlock;
            playerData.isBetLock = serverData.isBetLock;
            playerData.availableRoomIds = serverData.availableRoomIds ?? new List<int>();
        }

        /// <summary>
        /// Fetches the player from the server, refreshes the lobby and answers (balance, success).
        /// A refused token ends the session. While logged out nothing is sent and the answer is
        /// "not found" a moment later, so callers that retry do not spin.
        /// </summary>
        public static void FetchUserBalance(Action<double, bool> callBack = null)
        {
            if (!IS_LOGED_IN)
            {
                GameManager.instance.StartCoroutine(AnswerLoggedOut(callBack));
                return;
            }

            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetUserDetails, "{}", (ResponseData responseData) =>
            {
                if (!responseData.IsResponseFound(out string error))
                {
                    Debug.LogError("User details not found : " + error);
                    callBack?.Invoke(GetPlayerData().totalWallet, false);
                    return;
                }

                JsonData jsonData = JsonUtility.ParseIntoJsonObject(responseData.response);
                if (!JsonUtility.IsSuccess(jsonData))
                {
                    Debug.LogError("User details refused : " + JsonUtility.GetMessage(jsonData));
                    Logout();
                    callBack?.Invoke(GetPlayerData().totalWallet, false);
                    return;
                }

                UpdatePlayerData(JsonUtility.ParseIntoObject<PlayerPersonalData>(JsonUtility.ExtractData(jsonData).ToJson()));
                GameManager.instance.total_referral_amount = GetPlayerData().referralCoins;
                if (MainMenuController.instance != null)
                {
                    MainMenuController.instance.OnUserDataUpdatedFromAdmin();
                }
                callBack?.Invoke(GetPlayerData().totalWallet, true);
            }));
        }

        private static IEnumerator AnswerLoggedOut(Action<double, bool> callBack)
        {
            yield return new WaitForSeconds(LOGGED_OUT_ANSWER_DELAY);
            callBack?.Invoke(GetPlayerData().totalWallet, false);
        }
    }

    /// <summary>
    /// The player as the server sends it (login and getUserDetails "data"), plus the client-only
    /// token, password and remember-me flag.
    /// </summary>
    [Serializable]
    public class PlayerPersonalData
    {
        public string playerId;
        public string userId;
        public string userName;
        public string mobile;
        public double totalWallet;
        public double referralCoins;
        public string referralCode;
        public string createdBy;
        public bool isAccountBlock;
        public bool isBetLock;
        public List<int> availableRoomIds = new List<int>();

        public string token;
        public string password;
        public bool isRememberMe;

        public bool ToggleRememberMe()
        {
            isRememberMe = !isRememberMe;
            return isRememberMe;
        }
    }

    /// <summary>
    /// Body of /auth/login; userName and mobile carry the same typed text.
    /// </summary>
    [Serializable]
    public class LoginRequestData
    {
        public string userName;
        public string mobile;
        public string password;
        public int platform;
        public string deviceId;

        public LoginRequestData(string userName, string mobile, string password, RuntimePlatform platform, string deviceId)
        {
            this.userName = userName;
            this.mobile = mobile;
            this.password = password;
            this.platform = (int)platform;
            this.deviceId = deviceId;
        }
    }

    /// <summary>
    /// Body of /auth/signup.
    /// </summary>
    [Serializable]
    public class SignUpRequestData
    {
        public string mobile;
        public string deviceId;
        public string password;
        public string confirmPassword;
        public string referralCode;

        public SignUpRequestData(string mobile, string deviceId, string password, string confirmPassword, string referralCode)
        {
            this.mobile = mobile;
            this.deviceId = deviceId;
            this.password = password;
            this.confirmPassword = confirmPassword;
            this.referralCode = referralCode;
        }
    }
}
