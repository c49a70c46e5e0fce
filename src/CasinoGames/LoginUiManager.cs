/*
 * Drives the login and sign-up panels. It checks what the player typed, posts a Login or SignUp
 * request through WebServices, and handles both replies in one callback that branches on the
 * request key. Only one of the two panels is shown at a time, and every switch clears all fields
 * and both error texts. A successful login stores the parsed player data and then notifies the
 * player data store, the game manager and the main menu, in that order. At start the remembered
 * name and password are filled in only after the panels have been reset.
 */
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class LoginUiManager : MonoBehaviour
    {
        [SerializeField]
        private InputField _userName, _password;

        [SerializeField]
        private Text errorText;

        [SerializeField]
        private GameObject _rememberMeIcon;

        [SerializeField]
        private GameObject LoginScreen, SignUpScreen;

        [Header("Register ...")]
        [SerializeField]
        private InputField usernameInputField_signup,passwordInputField_signup,confirmPassInputField_signup;
        [SerializeField]
        private Text errorText_signup;
        
        /// <summary>
        /// ShowLoginScreen runs first because it clears every input; filling the remembered name
        /// and password before it would have them wiped straight away.
        /// </summary>
        private void Start()
        {
            ShowLoginScreen(true);
            _rememberMeIcon.SetActive(PlayerDataManager.GetPlayerData().isRememberMe);
            if (PlayerDataManager.GetPlayerData().isRememberMe)
            {
                _userName.text = PlayerDataManager.GetPlayerData().userName;
                _password.text = PlayerDataManager.GetPlayerData().password;
            }

            if (Application.platform != RuntimePlatform.Android)
            {
                StartCoroutine(WaitAndSelectInputField());
            }
          
        }

        /// <summary>
        /// Gives the username field keyboard focus 0.1 seconds after Start; Start does not run it
        /// on Android.
        /// </summary>
        private IEnumerator WaitAndSelectInputField()
        {
            yield return new WaitForSeconds(0.1f);

            _userName.Select();
        }

        public void OnClickOnRemember()
        {
            // ToggleRememberMe returns the new flag and the icon mirrors it; the icon's active
            // state is what gets saved as isRememberMe after a successful login.
            _rememberMeIcon.SetActive(PlayerDataManager.GetPlayerData().ToggleRememberMe());
        }
        public void OnClickOnLogin()
        {
            // Clears the previous error so only the first failing check below shows its message;
            // an empty username is reported before an empty password.
            errorText.text = "";

            if (string.IsNullOrEmpty(_userName.text))
            {
                errorText.text = "Please enter username or mobile no";
                return;
            }

            if (_password.text == "")
            {
                errorText.text = "Password should not be empty";
                return;
            }
            // Input check -- if inputs are empty
            if (string.IsNullOrEmpty(_userName.text) || string.IsNullOrEmpty(_password.text))
            {
                errorText.text = "All fields are require";
                return;
            }
            // if all inoput are valid send request

            LoginRequestData loginRequestData = new LoginRequestData(_userName.text, _userName.text, _password.text, Application.platform,SystemInfo.deviceUniqueIdentifier);
            // The username text fills both of the first two constructor slots, alongside the
            // platform and device identifier; the reply returns to OnServerResponseFound tagged
            // WebRequestKey.Login.
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.Login, JsonUtility.ParseIntoString(loginRequestData), OnServerResponseFound));
        }

        /// <summary>
        /// Shared reply handler for login and sign-up; a failure reported by IsResponseFound goes
        /// to the login panel's error text and stops before any JSON is parsed.
        /// </summary>
        void OnServerResponseFound(ResponseData responseData)
        {
            string m_msg = "";
            if (!responseData.IsResponseFound(out m_msg))
            {
                errorText.text = m_msg;
                return;
            }

            JsonData jsonData = JsonMapper.ToObject(responseData.response);
            if (responseData.requestKey == WebRequestKey.Login)
            {
                if (JsonUtility.IsSuccess(jsonData))
                {
                    if (JsonUtility.IsSuccess(jsonData))
                    {
                        // Player data is built from the reply's data block, then overwritten with
                        // the remember-me state, the typed password and the top-level token before
                        // it is stored.
                        PlayerPersonalData playerPersonalData = JsonUtility.ParseIntoObject<PlayerPersonalData>(JsonUtility.ExtractData(jsonData).ToJson());
                        // activeInHierarchy is also false when any parent of the icon is inactive,
                        // so the saved flag depends on the icon's whole hierarchy being active.
                        playerPersonalData.isRememberMe = _rememberMeIcon.activeInHierarchy;
                        playerPersonalData.password = _password.text;
                        playerPersonalData.token = jsonData["token"].ToString();
                        PlayerDataManager.SetPlayerData(playerPersonalData);
                        if (MainMenuController.instance != null)
                        {
                            MainMenuController.instance.ToggleDepositBtn();
                        }
                        if (SocketController.instance != null)
                        {
                            SocketController.instance.Connect();
                        }
                    }
                    // Saved and broadcast once the data is set; the main menu's own login step is
                    // skipped when CheckIfUserAccountBlock reports a blocked account.
                    PlayerDataManager.Save();
                    PlayerDataManager.OnLoginSuccess();
                    GameManager.instance.OnLoginSuccess();

                    if (MainMenuController.instance.CheckIfUserAccountBlock())
                        return;

                    MainMenuController.instance.OnLoginSuccess();
                    
                }
                else
                {
                    // On a failed login the server's message is shown and both fields are emptied,
                    // so the player must type them again.
                    errorText.text = jsonData["message"].ToString();

                    _userName.text = "";
                    _password.text = "";
                }
            }
            //------------SignUp
            else if (responseData.requestKey == WebRequestKey.SignUp)
            {
                // signup success
                if (JsonUtility.IsSuccess(jsonData))
                {
                    // Sign-up fields are cleared, a confirmation is shown through the main menu,
                    // and the view returns to the login panel, which resets every field again.
                    resetSignUp();
                    MainMenuController.instance.ShowMessage("Sign up successfull. Please login", null, "Ok");
                    ShowLoginScreen(true);
                }
                else
                {
                    // On failure the server message goes to the sign-up error text and all three
                    // sign-up fields are emptied.
                    errorText_signup.text = JsonUtility.GetMessage(jsonData);
                    usernameInputField_signup.text = "";
                    passwordInputField_signup.text = ""; 
                    confirmPassInputField_signup.text = "";
                }
            }
            else
            {
                // A reply with any other request key is only logged.
                Debug.LogError("unhandled server response found in LoginUiManager");
            }
        }

        void resetSignUp()
        {
            usernameInputField_signup.text = "";
            passwordInputField_signup.text = "";
            confirmPassInputField_signup.text = "";
        }

        /// <summary>
        /// Checks run in order: any empty field, mobile number format, password match, then a
        /// number equal to zero. The first failure shows its message and nothing is sent.
        /// </summary>
        public void OnClickOnSignUp()
        {
            errorText_signup.text = "";
            if(string.IsNullOrEmpty(usernameInputField_signup.text) || string.IsNullOrEmpty(passwordInputField_signup.text) || string.IsNullOrEmpty(confirmPassInputField_signup.text))
            {
                errorText_signup.text = "All fields are require";
                return;
            }
            if(!Ludo.ValidationsScript.IsValidMobileNo(usernameInputField_signup.text))
            {
                errorText_signup.text = "Please enter valid Mobile Number";
                return;
            }
            if (!passwordInputField_signup.text.Equals(confirmPassInputField_signup.text))
            {
                errorText_signup.text = "Password and Confirm password does not match";
                return;
            }
            // long.Parse runs only after IsValidMobileNo has accepted the text; a run of zeros
            // such as "0000000000" parses to 0 and is rejected.
            if (long.Parse(usernameInputField_signup.text) == 0)
            {
                errorText_signup.text = "Please enter valid Mobile Number";
                return;
            }
            SignUpRequestData signUpRequestData = new SignUpRequestData(usernameInputField_signup.text, SystemInfo.deviceUniqueIdentifier,passwordInputField_signup.text, confirmPassInputField_signup.text, "");
            // The reply goes to the same OnServerResponseFound handler under WebRequestKey.SignUp.
            WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.SignUp, JsonUtility.ParseIntoString(signUpRequestData), OnServerResponseFound));
        }

        /// <summary>
        /// true shows login and hides sign-up, false does the reverse; either way ResetUI clears
        /// all inputs and both error texts.
        /// </summary>
        private void ShowLoginScreen(bool isShow)
        {
            LoginScreen.SetActive(isShow);
            SignUpScreen.SetActive(!isShow);
            ResetUI();
        }

        private void ResetUI()
        {
            _userName.text = "";
            _password.text = "";
            confirmPassInputField_signup.text = "";
            errorText_signup.text = "";
            passwordInputField_signup.text = "";
            usernameInputField_signup.text = "";
            errorText.text = "";
        }

        /// <summary>
        /// Takes an event name from a button; "loginScreen" and "signUpScreen" switch panels, and
        /// any other string does nothing.
        /// </summary>
        public void OnClickOnButton(string @event)
        {
            switch (@event)
            {
                case "loginScreen":
                    ShowLoginScreen(true); 
                    break;
                case "signUpScreen":
                    ShowLoginScreen(false);
                    break;
            }
        }
    }
}
