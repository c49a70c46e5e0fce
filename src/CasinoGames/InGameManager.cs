/*
 * Runs the client side of a timed casino table round. It takes table messages and player objects
 * from the socket layer, keeps the round's state, result, balance and bet flags, and passes them
 * on to the betting, UI, sound, history and game-specific animation singletons. Start spawns two
 * timers: one drives the betting countdown through OnCountDownFound and the other drives the
 * result wait text through OnResultCountDownFound. OnTableMessageFound checks the room, stores the
 * message, applies the embedded player object and then branches on the "stopbetting", "betting" or
 * "result" state. A fresh result goes through OnResultResponseFound to StartWheelRotation, and
 * that method's local callback finishes the round. Leaving the table runs a coroutine that waits
 * for the leave-match reply before loading the main menu.
 */
using DG.Tweening;
using LitJson;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class InGameManager : MonoBehaviour
    {
        public const int EXTRA_TIME = 0;

        /// <summary>
        /// Set in Awake, so the last manager to awake is the one other scripts reach. Those scripts
        /// use it to call the response handlers and getters below.
        /// </summary>
        public static InGameManager instance;
        [SerializeField]
        private CountDownUiManager _countDownUiManagerScript;

        /// <summary>
        /// Number of seconds before the betting countdown ends at which betting closes.
        /// OnCountDownFound compares it with each tick's remaining time. The betting message branch
        /// shows the "place your bets" popup only while more than betLockTime + 5 seconds remain.
        /// For example, with 3 the popup shows at 9 seconds but not at 8.
        /// </summary>
        [SerializeField]
        private int betLockTime = 0;

        private TableRoomDetails _tableRoomDetails;

        /// <summary>
        /// _timerObject runs the betting countdown and reports to OnCountDownFound.
        /// _animationTimerScript runs the result-phase countdown and reports to
        /// OnResultCountDownFound. Both are created in Start and restarted from table messages.
        /// </summary>
        private TimerScript _timerObject, _animationTimerScript;
        public SettingsData settingsData = new SettingsData();
        /// <summary>
        /// Read once in Start from the room data. In this mode a positive win becomes a reward the
        /// player must claim. The countdown also leaves IsBetSubmited alone, and stop-betting does
        /// not clear the shown win amount.
        /// </summary>
        private bool IS_TAKE_BET_MODE = false;
        [SerializeField]
        private ResultData _resultData = new ResultData();
        /// <summary>
        /// Holds the state string from the last table message that carried a gameState. It stays
        /// empty until the first such message arrives. It is compared with "betting" and "result"
        /// here and in OnPlayerObjectFound.
        /// </summary>
        private string _currentGameState = "";
        [SerializeField]
        private TableMessageData _currentTableMessage;
        [SerializeField]
        private UnityEngine.UI.Text _handIdText;

        public Scenes _currentScene;

        #region INIT

        private void Awake()
        {
            instance = this;
        }
        private string _betSubmissionGameId = "";
 
        [SerializeField]
        private Flags _flags = new Flags();

        /// <summary>
        /// storedBetAmount comes from the player object's "storedTotalBet". prevBetTotal comes from
        /// "previousBetTotal", but only when "previousBets" is present, so it keeps its old value
        /// otherwise.
        /// </summary>
        public double storedBetAmount = 0;
        public double prevBetTotal = 0;

        public GameObject andarBaharHistoryObj;

        PreviousBetData _previousBetData = new PreviousBetData();

        private List<MultiBetData> _multiBetdata = new List<MultiBetData>();

        /// <summary>
        /// Reset to 0 in Start. It is set only when a player object includes a "manualHistoryLimit"
        /// value.
        /// </summary>
        public int manualHistoryLimit = 0;

        /// <summary>
        /// _gameHistories holds the "historyOfBets" list, reversed from server order. _prevBets
        /// holds the parsed "previousBets" that CanApplyPreviousBet checks before a replay.
        /// </summary>
        List<GameHistory> _gameHistories = new List<GameHistory>();
        List<BetHistory> _prevBets = new List<BetHistory>();

        [SerializeField]
        TMP_Text _resultCountDownText;

        /// <summary>
        /// Both timers are spawned, parented under this object and given their callbacks before the
        /// table connection opens, because the table-message handler calls UpdateCountDown on them.
        /// </summary>
        private void Start()
        {
            manualHistoryLimit = 0;
            IS_TAKE_BET_MODE = GameManager.instance.GetCurrentRoomData().IsTakeBetMode();

            _timerObject = GameManager.instance.SpawnTimer();
            _timerObject.transform.parent = this.transform;
            _timerObject.SetCallBackMethod(OnCountDownFound);

            _animationTimerScript = GameManager.instance.SpawnTimer();
            _animationTimerScript.transform.parent = this.transform;
            _animationTimerScript.SetCallBackMethod(OnResultCountDownFound);

            // make sure connection is open here
            SocketController.instance.ConnectToTable();

            // Manual rooms get locally built room details with gameId "1", and betting opens at
            // once. In other rooms _tableRoomDetails stays null until a table message supplies
            // roomDetails. OnCountDownFound, OnResultResponseFound and OnPlayerObjectFound all
            // read gameId from it.
            if (GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                _tableRoomDetails = new TableRoomDetails();
                _tableRoomDetails.gameId = "1";
                _tableRoomDetails.gameType = GameManager.instance.GetCurrentRoomData().gameType;
                _tableRoomDetails.roulleteRoomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId.ToString() ?? "";
                GetFlags().IsTimeAvailableToBet = true;
            }

            {
                SetHandIdText("");
            }
            // Screen.sleepTimeout is set to NeverSleep so the device does not dim or lock while
            // the player watches the countdown or result. The setting is not restored in this
            // class.
            DoNotSleepHandler();
        }
        private void DoNotSleepHandler()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        #endregion

        #region CUSTOM_METHODS


        public List<GameHistory> GetGameHistory()
        {
            return _gameHistories;
        }


        public List<BetHistory> GetPrevBetsToPlay()
        {
            return _prevBets;
        }


        public void ToggleAndarBaharHistory(bool isShow)
        {
            if (andarBaharHistoryObj != null)
            {
                andarBaharHistoryObj.SetActive(isShow);
            }
        }


        /// <summary>
        /// Allows a repeat of the last round's bets only when all of these hold: the previous round
        /// had a positive total and a non-empty bet list, nothing is stored for the current round
        /// yet, and the balance is strictly greater than the previous total. For example, with
        /// prevBetTotal 100, a balance of 100 returns false and 100.5 returns true.
        /// </summary>
        public bool CanApplyPreviousBet(double availableBalance)
        {
            if (prevBetTotal > 0 && _prevBets != null && _prevBets.Count > 0 && storedBetAmount == 0 && availableBalance > prevBetTotal)
            {
                return true;
            }
            return false;
        }

        public int GetBetLockTime()
        {
            return betLockTime;
        }

        public Flags GetFlags()
        {
            return _flags;
        }

        public PreviousBetData GetPreviousBet()
        {
            return _previousBetData;
        }

        public TableRoomDetails GetTableRoomDetails()
        {
            return _tableRoomDetails;
        }

        public ResultData GetResultData()
        {
            return _resultData;
        }

        public void SetHandIdText(string str)
        {
            if (_handIdText != null)
            {
                _handIdText.text = str;
            }
        }
        private bool isDisconectRoutineRunning = false;
        /// <summary>
        /// Sets isDisconectRoutineRunning so that LoadMainMenu cannot start a second copy. It then
        /// shows the loading screen, drops pending socket responses and sends the leave request. It
        /// waits for the leave callback, whatever its success flag, before loading the main menu.
        /// </summary>
        IEnumerator WaitAndCloseConnection()
        {
            isDisconectRoutineRunning = true;
            InGameUiManager.instance.ToggleScreen(InGameScreens.Loading, true);
            bool isLeaveRoomRoutineEnded = false;
            if (SocketController.instance != null)
            {
                SocketController.instance.ClearAllPendingResponse();
                SocketController.instance.SendLeaveMatchRequest((bool isSuccessLeaveProcess) =>
                {
                    isLeaveRoomRoutineEnded = true;
                });
            }
            yield return new WaitUntil(() => isLeaveRoomRoutineEnded);
            isDisconectRoutineRunning = false;
            GameManager.instance.LoadScene(Scenes.MainMenu);
        }

        /// <summary>
        /// Ticks from the result-phase timer. While 3 or more seconds remain, the text reads
        /// "Please wait N  seconds". Below 3 seconds it is blanked. For example, 5 gives "Please
        /// wait 5  seconds" and 2 gives an empty text.
        /// </summary>
        public void OnResultCountDownFound(ProcessedTimeData m_processTimeData)
        {
            if (_resultCountDownText != null)
            {
                if (m_processTimeData.remainingTime >= 3)
                {
                    _resultCountDownText.text = "Please wait " + m_processTimeData.remainingTime
                      + "  seconds";
                }
                else
                {
                    _resultCountDownText.text = "";
                }
            }
        }

        /// <summary>
        /// Ticks from the betting timer, once per countdown update. The countdown display is
        /// updated unless a reward is still waiting to be claimed for a game other than the current
        /// one. Result-countdown ticks return right after the display update, so only betting ticks
        /// change the betting flags.
        /// </summary>
        public void OnCountDownFound(ProcessedTimeData m_processTimeData)
        {
            if (_resultCountDownText != null)
            {
                _resultCountDownText.text = "";
            }
            if (!GetFlags().IsRewardAvailableToClaim || GetResultData().lastGameId == GetTableRoomDetails().gameId)
            {
                _countDownUiManagerScript.UpdateCountDown(m_processTimeData);
            }
            if (m_processTimeData.isResultCountDown)
            {
                return;
            }
            // The old flag is captured before it is recomputed, so the open-to-closed change is
            // seen on exactly one tick.
            bool wasTimeAvailableToBet = _flags.IsTimeAvailableToBet;
            _flags.IsTimeAvailableToBet = m_processTimeData.remainingTime > betLockTime;
            if (!GetFlags().IsRewardAvailableToClaim && !GetFlags().IsBetSubmited)
            {
                // PingPong and BullRace auto-submit the player's bets in the background at exactly
                // 2 seconds left. This happens only if nothing has been submitted and no reward is
                // pending. The check runs before the lock handling below, whatever betLockTime is.
                if (m_processTimeData.remainingTime == 2)
                {
                    if (GameManager.instance.GetCurrentScene() == Scenes.PingPong || GameManager.instance.GetCurrentScene() == Scenes.BullRace)
                    {
                        BetHandller.instance.SubmitBetInBackground();
                    }
                }
            }
            // Inside the lock window, old bets are reset on every tick. FunTarget shows "bet time
            // over" only on the tick where betting closes. Buttons refresh once, at the exact lock
            // second. For example, with betLockTime 3, the tick moving from 4 to 3 does both.
            if (m_processTimeData.remainingTime <= betLockTime)
            {
                if (wasTimeAvailableToBet)
                {
                    GetFlags().IsTimeAvailableToBet = false;
                    if (GameManager.instance.GetCurrentScene() == Scenes.FunTarget)
                    {
                        BetHandller.instance.UpdateTableText(TableTextType.BetTimeOver);
                    }
                }
                BetHandller.instance.ResetOldBet();
                if (m_processTimeData.remainingTime == betLockTime)
                {
                    BetHandller.instance.UpdateButtons();
                }
            }
            else
            {
                // While betting is open, outside take-bet mode, every tick clears IsBetSubmited.
                GetFlags().IsTimeAvailableToBet = true;
                if (!IS_TAKE_BET_MODE)
                {
                    GetFlags().IsBetSubmited = false;
                }
            }
            // IsJustEnterOrResume is set by a successful reconnect. The first tick after that
            // refreshes the buttons once, and the flag is then cleared.
            if (GetFlags().IsJustEnterOrResume)
            {
                BetHandller.instance.UpdateButtons();
            }
            GetFlags().IsJustEnterOrResume = false;
        }
        /// <summary>
        /// Drops messages for another room id and messages whose success check fails. The player
        /// object is applied only after _currentTableMessage and _currentGameState are stored,
        /// because OnPlayerObjectFound reads the message's time and the state.
        /// </summary>
        public void OnTableMessageFound(string resp)
        {
            JsonData _data = JsonUtility.ParseIntoJsonObject(resp);
            if (_data["roulleteRoomId"].ToString() != (GameManager.instance.GetCurrentRoomData().roulleteRoomId.ToString() ?? ""))
            {
                return;
            }
            if (JsonUtility.IsSuccessValueAtLeastOne(_data))
            {
                _currentTableMessage = JsonUtility.ParseIntoObject<TableMessageData>(JsonUtility.ExtractData(_data).ToJson());
                if (_currentTableMessage != null)
                {
                    if(_currentTableMessage.roomDetails != null)
                    {
                        _tableRoomDetails = _currentTableMessage.roomDetails;
                    }
                    if (_currentTableMessage.gameState != null)
                    {
                        _currentGameState = _currentTableMessage.gameState.state;
                    }
                }

                if (JsonUtility.ExtractData(_data).Keys.Contains("playerObj"))
                {
                    OnPlayerObjectFound(JsonUtility.ExtractData(_data)["playerObj"].ToJson());
                }

                if (_currentTableMessage != null)
                {
                    if (_currentTableMessage.gameState != null)
                    {
                        // The Andar Bahar history panel is hidden only during the "result" state
                        // and shown in every other state.
                        ToggleAndarBaharHistory(_currentTableMessage.gameState.state != "result");
                        // Stop-betting closes betting, resets chips and the win display, closes
                        // the info screen and wheel overlay, refreshes history, stops win
                        // animations and clears the card container. It then returns so the betting
                        // and result handling below never runs for this message.
                        if (_currentTableMessage.gameState.state == "stopbetting")
                        {
                            if (CardScroller.instance != null)
                            {
                                // A number of 0 is treated as "no number" here, while the betting
                                // branch shows whatever number extraData carries.
                                if (_currentTableMessage.extraData != null && _currentTableMessage.extraData.number != 0)
                                {
                                    CardScroller.instance._scrollData.ShowAndarBaharResNumber(_currentTableMessage.extraData.number);
                                }
                            }
                            if (!IS_TAKE_BET_MODE)
                            {
                                BetHandller.instance.GetBalanceUI().ShowWinAmount(0);
                            }
                            BetHandller.instance.ResetOldBet();
                            InGameUiManager.instance.ToggleScreen(InGameScreens.InfoScreen, false);
                            BetHandller.instance.UpdateTableText(TableTextType.BetTimeOver);
                            if (FunTargetTimerWheelController.instance != null)
                            {
                                FunTargetTimerWheelController.instance.ToggleWheelOverlay(false);
                            }
                            HistoryUiManager.instance.FetchHistory();
                            InGameUiManager.instance.StopWinningAnimationRoutine();
                            BetHandller.instance.ToggleWinNumberHightLightEffect(false);
                            GetFlags().IsTimeAvailableToBet = false;
                            // previousBets stays null until a player object with a "bet" block
                            // arrives. While it is null, local chips and the shown total bet are
                            // cleared.
                            if (_previousBetData != null && _previousBetData.previousBets == null)
                            {
                                BetHandller.instance.ResetOldBet();
                                BetHandller.instance.GetBalanceUI().totalBet = 0;
                            }
                            BetHandller.instance.UpdateButtons();
                            if (CardScroller.instance != null)
                            {
                                CardScroller.instance._cardDistributionData.ClearAndarBaharContainter();
                            }
                            return;
                        }
                    }

                    // Betting and result handling both need the message's time and room details.
                    // Without them only the player object and history toggle take effect.
                    if ((_currentTableMessage.time != null && _currentTableMessage.roomDetails != null))
                    {
                        if (_currentGameState == "betting")
                        {
                            if (CardScroller.instance != null)
                            {
                                if (_currentTableMessage.extraData != null)
                                {
                                    CardScroller.instance._scrollData.ShowAndarBaharResNumber(_currentTableMessage.extraData.number);
                                }
                            }

                            if (FunTargetTimerWheelController.instance != null)
                            {
                                FunTargetTimerWheelController.instance.ToggleWheelOverlay(false);
                            }
                            if (CardScroller.instance != null)
                            {
                                CardScroller.instance._cardDistributionData.ClearAndarBaharContainter();
                            }
                            HistoryUiManager.instance.FetchHistory();
                            InGameUiManager.instance.StopWinningAnimationRoutine();
                            // Restarts the betting timer from the message's time, and that timer
                            // then drives OnCountDownFound.
                            _timerObject.UpdateCountDown(_currentTableMessage);
                            // Betting is enabled only when no reward is waiting to be claimed and
                            // the time flag is still open.
                            if (!GetFlags().IsRewardAvailableToClaim && GetFlags().IsTimeAvailableToBet)
                            {
                                BetHandller.instance.ToggleBetting(true);
                            }
                            if (_currentTableMessage.time.remainingTime > betLockTime + 5)
                            {
                                InGameUiManager.instance.ShowWarningPopUP(TableTextType.PlaceYourBets);
                            }
                            if (_previousBetData != null && _previousBetData.previousBets == null)
                            {
                                BetHandller.instance._isNeedToDeleteOldBets = true;
                                BetHandller.instance.ResetOldBet();
                                BetHandller.instance.GetBalanceUI().totalBet = 0;
                            }
                            BetHandller.instance.UpdateTableText(TableTextType.MinBet);
                            BetHandller.instance.UpdateButtons();
                        }

                        // Result handling feeds the result timer, refreshes history, stores the
                        // number and bonus, and closes betting. For Andar Bahar it also stores the
                        // three cards. int.Parse there needs the result number to be a numeric
                        // string, and CardScroller must exist.
                        if (_currentTableMessage.matchResult != null && _currentGameState == "result")
                        {
                            if (_currentTableMessage.time!= null && _currentTableMessage.roomDetails!=null)
                            {
                                _animationTimerScript.UpdateCountDown(_currentTableMessage);
                            }
                            HistoryUiManager.instance.FetchHistory(true);
                            BetHandller.instance.ToggleWinNumberHightLightEffect(false);
                            GetResultData().number = _currentTableMessage.matchResult.number ?? "";
                            GetResultData().bonus = _currentTableMessage.matchResult.bonusX;
                            GetFlags().IsTimeAvailableToBet = false;
                            BetHandller.instance.UpdateButtons();
                            if (_currentTableMessage.matchResult.andarBahar != null)
                            {
                                GetResultData().andarCard = _currentTableMessage.matchResult.andarBahar.andar;
                                GetResultData().baharCard = _currentTableMessage.matchResult.andarBahar.bahar;
                                GetResultData().openCard = _currentTableMessage.matchResult.andarBahar.openCard;
                                GetResultData().SetSpriteNumber(int.Parse(GetResultData().number), GetResultData().andarCard,
                                    GetResultData().baharCard, CardScroller.instance.GetCardSpriteData());
                            }
                            OnResultResponseFound(_currentTableMessage.matchResult,_currentTableMessage.time);
                            // Outside manual mode, a result that arrives after resuming from pause
                            // clears the reconnect flag, the local chips and the total bet. This
                            // happens after the result has already been started above. In manual
                            // mode the hand id is read from the message's playerObj, so that key
                            // must be present.
                            if (!GameManager.instance.GetCurrentRoomData().isManualMode)
                            {
                                if (GetFlags().IsGameReconnected)
                                {
                                    GetFlags().IsGameReconnected = false;
                                    BetHandller.instance.ResetOldBet();
                                    BetHandller.instance.GetBalanceUI().totalBet = 0;
                                    return;
                                }
                            }
                            else
                            {
                                SetHandIdText(_data["playerObj"]["handId"].ToString());
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A null timer is replaced by a default GameCountDown and logged. The animation starts
        /// only when the result is fresh, meaning at most 2 seconds into the result phase, and only
        /// when no reward for another game is pending. For example, with totalTime 15, remaining 14
        /// animates but remaining 12 only updates the wallet and balance display from userBalance.
        /// </summary>
        public void OnResultResponseFound(MatchResult matchResult,GameCountDown timerData)
        {
            if (timerData == null)
            {
                timerData = new GameCountDown();
                Debug.LogError("Null Reference exception found timerData is null");
            }
            if (timerData.remainingTime >= ((timerData.totalTime - 2)))
            {
                if (!GetFlags().IsRewardAvailableToClaim || GetResultData().lastGameId == _tableRoomDetails.gameId)
                {
                    GetResultData().number = matchResult.number ?? "";
                    GetResultData().bonus = matchResult.bonusX;
                    StartWheelRotation();
                    return;
                }
            }
            PlayerDataManager.GetPlayerData().totalWallet = GetResultData().userBalance;
            BetHandller.instance.GetBalanceUI().UpdateAvailableBalance(GetResultData().userBalance);
        }

        /// <summary>
        /// Hands the local callback to every result animator present: CardScroller and PingPong
        /// first. If a FunTarget wheel is already spinning, the method returns before any sound or
        /// further animation. Otherwise BullRace is preferred over CarRace, the rotate sound
        /// starts, and the FunTarget wheel spins. The callback can run once for each animator that
        /// invokes it.
        /// </summary>
        public void StartWheelRotation()
        {
            // Plays the result number's sound and stops the rotate sound. It then records a local
            // history entry keyed by user id plus hand id, holding the total bet, win and number.
            void OnWheelRotationEnded(ResultData res)
            {
                SoundManager.instance.PlayNumberSound(int.Parse(GetResultData().number));
                SoundManager.instance.StopSound(SoundTypes.wheelRotate);
                HistoryUiManager.instance.AddLocalHistoryData(new LocalBetHistoryData(PlayerDataManager.GetPlayerData().userId + GetTableRoomDetails().handId,
                    BetHandller.instance.GetBalanceUI().totalBet,
                    _resultData.winningAmount, _resultData.number));
                // In manual mode, a true Spin() submits the next bet at once. Otherwise betting
                // reopens and chips are deleted 1 second later. Invoke finds DelatDeleteChips by
                // its name string, so renaming that method stops the call without a compile error.
                if (GameManager.instance.GetCurrentRoomData().isManualMode)
                {
                    if (InGameUiManager.instance.GetManualModeUI().Spin())
                    {
                        BetHandller.instance.SubmitBet(true, false);
                    }
                    else
                    {
                        GetFlags().IsBetSubmited = false;
                        GetFlags().IsTimeAvailableToBet = true;
                        Invoke("DelatDeleteChips", 1f);
                    }
                }

                BetHandller.instance.ToggleWinNumberHightLightEffect(true, GetResultData().number, false);
                // Spin2WinProTimer delays the win sound and popup by 2.2 seconds. Any pending
                // delayed routine is stopped first, so only one can be waiting.
                if (_resultData.winningAmount > 0)
                {
                    if (GameManager.instance.GetCurrentScene() == Scenes.Spin2WinProTimer)
                    {
                        StopWinSoundRoutine();
                        winningSoundPlayRoutine = WaitAndPlayWinningSound();
                        StartCoroutine(winningSoundPlayRoutine);
                    }
                    else
                    {
                        SoundManager.instance.PlaySound(SoundTypes.Win);
                    }

                    BetHandller.instance.UpdateTableText(TableTextType.Won);

                }
                else
                {
                    // A round with no win clears IsBetSubmited and shows the minimum-bet text.
                    GetFlags().IsBetSubmited = false;
                    BetHandller.instance.UpdateTableText(TableTextType.MinBet);
                }
                BetHandller.instance.OnWheelAnimationEnded();
                if (CardScroller.instance != null)
                {
                    CardScroller.instance._cardDistributionData.ToggleCharacter(false);
                }
                // Maintenance mode is checked before the blocked-account check. Either message
                // closes the application once dismissed.
                if(settingsData.isAppUnderMaintenance)
                {
                    InGameUiManager.instance.ShowMessage(settingsData.maintenanceModeDesc, () => {
                        GameManager.instance.CloseApplicationInLoop();
                     }, "Ok");
                }
                else
                {
                    if (PlayerDataManager.GetPlayerData().isAccountBlock)
                    {
                        InGameUiManager.instance.ShowMessage("Your account is blocked by admin, please contact with admin to unlock your account", () => {
                            GameManager.instance.CloseApplicationInLoop();
                        }, "Ok");
                    }
                }
            }

            if (CardScroller.instance != null)
            {
                CardScroller.instance.ShowAnimation(_resultData, OnWheelRotationEnded);
            }

            if (PingPongResultUiManager.instance != null)
            {
                PingPongResultUiManager.instance.ShowWinAnimation(GetResultData(), OnWheelRotationEnded);
            }

            if (FunTargetTimerWheelController.instance != null)
            {
                if (FunTargetTimerWheelController.instance.IsWheelAnimationRunning())
                {
                    return;
                }
            }

            if (BullRaceAnimationManager.instance != null)
            {

                BullRaceAnimationManager.instance.ShowAnimation(_resultData, OnWheelRotationEnded);
            }
            else if (CarRaceAnimationController.instance != null)
            {
                CarRaceAnimationController.instance.ShowAnimation(_resultData, OnWheelRotationEnded);
            }
            SoundManager.instance.PlaySound(SoundTypes.wheelRotate);
            if (FunTargetTimerWheelController.instance != null)
            {
                FunTargetTimerWheelController.instance.RotateWheel(GetResultData(), OnWheelRotationEnded);
            }
        }

        public string  GetCurrentState()
        {
            return _currentGameState;
        }

        /// <summary>
        /// Called only by name through Invoke in StartWheelRotation's manual-mode branch.
        /// </summary>
        void DelatDeleteChips()
        {
            BetHandller.instance.DeleteChips();
        }

        /// <summary>
        /// Applies a player object for this room: history limit, stored and previous bets, history,
        /// last game id, wallet, hand id, win and current bets. "manualHistoryLimit" is read only
        /// when that text appears anywhere in the raw response. "storedTotalBet" is parsed with no
        /// check, so it is expected in every object.
        /// </summary>
        public void OnPlayerObjectFound(string serverResponse)
        {
            JsonData _data = JsonMapper.ToObject(serverResponse);

            if (_data["roulleteRoomId"].ToString() != GameManager.instance.GetCurrentRoomData().roulleteRoomId.ToString())
            {
                return;
            }

            if (serverResponse.Contains("manualHistoryLimit"))
            {
                if (_data["manualHistoryLimit"] != null)
                {
                    manualHistoryLimit = int.Parse(_data["manualHistoryLimit"].ToString());
                }
            }

            storedBetAmount = double.Parse(_data["storedTotalBet"].ToString());
            if (_data["previousBets"] != null)
            {
                _prevBets = BetUtility.ParseServerGivenBetData(_data["previousBets"]);
                prevBetTotal = double.Parse(_data["previousBetTotal"].ToString());
            }
            if (_data["historyOfBets"] != null)
            {
                // Reversed after deserialising, so the list holds the server's order turned
                // around.
                _gameHistories = JsonConvert.DeserializeObject<List<GameHistory>>(_data["historyOfBets"].ToJson());
                _gameHistories.Reverse();
            }
            if (_data.Keys.Contains("gameId"))
            {
                if (_data["gameId"] != null)
                {
                    GetResultData().lastGameId = _data["gameId"].ToString();
                }
            }

            // userBalance starts from the cached wallet and is replaced when the object carries
            // wallet.totalWallet. The visible balance is redrawn only on the first update after
            // entering or resuming.
            _resultData.userBalance = PlayerDataManager.GetPlayerData().totalWallet;
            if (_data["wallet"] != null)
            {
                if (_data["wallet"]["totalWallet"] != null)
                {
                    _resultData.userBalance = double.Parse(_data["wallet"]["totalWallet"].ToString());
                    BetHandller.instance.GetBalanceUI().availableBalance = double.Parse(_data["wallet"]["totalWallet"].ToString());
                    PlayerDataManager.GetPlayerData().totalWallet = _resultData.userBalance;
                    if (GetFlags().IsJustEnterOrResume)
                    {
                        BetHandller.instance.GetBalanceUI().UpdateAvailableBalance(_resultData.userBalance);
                    }
                }
            }
            if (_data.Keys.Contains("handId"))
            {
                if (_data["handId"] != null)
                {
                    SetHandIdText(_data["handId"].ToString());
                }
            }

            // In take-bet mode, a positive win becomes a reward to claim, and countdown display
            // updates pause for other games until it is taken.
            if (_data["winAmount"] != null)
            {
                _resultData.winningAmount = double.Parse(_data["winAmount"].ToString());
                if (IS_TAKE_BET_MODE)
                {
                    GetFlags().IsRewardAvailableToClaim = _resultData.winningAmount > 0;
                }
            }
            // Outside manual and take-bet modes, a win belonging to an older game is dropped. For
            // example, lastGameId "41" against current gameId "42" sets the win to 0.
            if (!GameManager.instance.GetCurrentRoomData().isManualMode && !IS_TAKE_BET_MODE && GetResultData().lastGameId != _tableRoomDetails.gameId)
            {
                _resultData.winningAmount = 0;
            }
            // The total is zeroed first so a missing "bet" block leaves 0. Outside take-bet mode,
            // IsBetSubmited then follows whether that total is positive.
            _previousBetData.totalBet = 0;
            if (_data["bet"] != null)
            {
                _previousBetData.totalBet = double.Parse(_data["bet"]["totalBet"].ToString());
                if (_previousBetData.totalBet == 0)
                {
                    BetHandller.instance.isRemoveBetActive = false;
                }
                _previousBetData.previousBets = BetUtility.ParseServerGivenBetData(_data["storedBets"]);
            }
            if (!IS_TAKE_BET_MODE)
            {
                GetFlags().IsBetSubmited = _previousBetData.totalBet > 0;
            }
            // Outside manual mode, chips are cleared from the table and redrawn from the stored
            // bets. The call receives whether time remains beyond the lock window, which needs
            // _currentTableMessage.time to be set. Outside take-bet mode it passes -1 in place of
            // the balance when the state is not "betting".
            if (!GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                BetHandller.instance.GetPosChangeData().RemoveChipsFromButtons();
                BetHandller.instance.RemoveChipsOnReconnect();
                if (_previousBetData.previousBets != null && _previousBetData.previousBets.Count > 0)
                {
                    double balance = _resultData.userBalance;
                    if (!IS_TAKE_BET_MODE)
                    {
                        if(_currentGameState != "betting")
                        {
                            balance = -1;
                        }
                    }

                    BetHandller.instance.ShowLastBet(_previousBetData.previousBets, _previousBetData.totalBet, _currentTableMessage.time.remainingTime > betLockTime, balance);
                }
            }
        }
        /// <summary>
        /// When stored bets were restored, the stored amount is subtracted from the available
        /// balance. For example, 500 available with 120 stored gives 380. Otherwise the available
        /// balance is returned unchanged.
        /// </summary>
        public double GetBalanceAfterReconnect()
        {
            if (_previousBetData != null && _previousBetData.previousBets != null && _previousBetData.previousBets.Count > 0)
            {
                return BetHandller.instance.GetBalanceUI().availableBalance - storedBetAmount;
            }
            else
             return BetHandller.instance.GetBalanceUI().availableBalance;
        }
        /// <summary>
        /// Empty responses are ignored. On success the handler updates the hand id, the table text
        /// and the cached wallet. It turns off remove-bet when the server total is 0.
        /// </summary>
        public void OnBetSubmitResponseFound(string serverResponse)
        {
            
            if (!string.IsNullOrEmpty(serverResponse))
            {
                JsonData _data = JsonMapper.ToObject(serverResponse);
                if (JsonUtility.IsSuccess(_data))
                {
                    SetHandIdText(_data["data"]["playerObj"]["handId"].ToString());
                    BetHandller.instance.UpdateTableText(TableTextType.BetSubmited);
                    PlayerDataManager.GetPlayerData().totalWallet = double.Parse(_data["data"]["playerObj"]["wallet"]["totalWallet"].ToString());
                    if (double.Parse(_data["data"]["playerObj"]["bet"]["totalBet"].ToString()) == 0)
                    {
                        BetHandller.instance.isRemoveBetActive = false;
                    }
                }
                else
                {
                    string message = JsonUtility.GetMessage(_data);
                    // A message containing "Network error" (case-sensitive) is shown and the
                    // player stays. A message containing "already" in any case is silent. Any
                    // other failure is shown and then returns to the main menu.
                    if (message.Contains("Network error"))
                    {
                        InGameUiManager.instance.ShowMessage(JsonUtility.GetMessage(_data), () => {
                        }, "Ok");
                    }
                    else
                    {
                        if (!message.ToLower().Contains("already"))
                        {
                            InGameUiManager.instance.ShowMessage("Unable to submit bet : " + JsonUtility.GetMessage(_data), () =>
                            {
                                LoadMainMenu();
                            }, "Ok");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The win is read before it is zeroed, so OnTakeBetSuccess gets the claimed amount along
        /// with the new wallet total. Both submit and claim flags are cleared.
        /// </summary>
        public void OnTakeBetResponseFound(string socketResponse)
        {
            JsonData _data = JsonUtility.ParseIntoJsonObject(socketResponse);
            if (JsonUtility.IsSuccess(_data))
            {
                double winAmount = GetResultData().winningAmount;
                GetResultData().winningAmount = 0;
                GetFlags().IsBetSubmited = false;
                GetFlags().IsRewardAvailableToClaim = false;
                double totalAmount = double.Parse(JsonUtility.ExtractData(_data)["playerobj"]["wallet"]["totalWallet"].ToString());
                BetHandller.instance.OnTakeBetSuccess(totalAmount, winAmount);
            }
        }

        /// <summary>
        /// The user balance is fetched whether or not the reconnect succeeded. Only a success marks
        /// the next countdown tick and player object as a fresh entry.
        /// </summary>
        public void OnReconnected(bool isSuccess, string errorMessage, bool isReconnectedAtSartup)
        {
            PlayerDataManager.FetchUserBalance();
            if (isSuccess)
            {
                GetFlags().IsJustEnterOrResume = true;
            }
        }
        /// <summary>
        /// Keeps the pending delayed win routine so that a new win or a reconnection can stop it.
        /// </summary>
        IEnumerator winningSoundPlayRoutine;
        void StopWinSoundRoutine()
        {
            if (winningSoundPlayRoutine != null)
            {
                StopCoroutine(winningSoundPlayRoutine);
            }
        }
        IEnumerator WaitAndPlayWinningSound()
        {
            yield return new WaitForSeconds(2.2f);
            SoundManager.instance.PlaySound(SoundTypes.Win);
            InGameUiManager.instance.ShowWinningPopUpAnimation(_resultData.bonus, _resultData.winningAmount);

        }
        public void OnReconnectionProcedureStarted()
        {
            StopWinSoundRoutine();
        }
        /// <summary>
        /// On resume (pause is false), the FunTarget wheel stops outside manual mode and the socket
        /// is disconnected manually. The reconnect flag is set so the next result message clears
        /// local bets.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                if (FunTargetTimerWheelController.instance != null)
                {
                    if(!GameManager.instance.GetCurrentRoomData().isManualMode)
                    FunTargetTimerWheelController.instance.StopWheelRotation();
                }
                if (SocketController.instance != null)
                {
                    SocketController.instance.DisconnectManual();
                }
                GetFlags().IsGameReconnected = true;
            }
        }

        /// <summary>
        /// Starts the leave-and-load coroutine only if one is not already running, so repeated
        /// calls send a single leave request.
        /// </summary>
        public void LoadMainMenu()
        {
            if (!isDisconectRoutineRunning)
            {
                StartCoroutine(WaitAndCloseConnection());
            }
        }

        #endregion

    }
    /// <summary>
    /// Entries of the player object's "historyOfBets", deserialised by Newtonsoft.Json, whose
    /// property names are matched against the JSON keys.
    /// </summary>
    [Serializable]
    public class GameHistory {
        public double winAmount { get; set; }

        public double lossAmount { get; set; }

        public int winningNumber { get; set; }
        public double playBetAmount { get; set; }

        public string timestamp { get; set; }
    }
    /// <summary>
    /// All members are int, including the amounts, the hand id and the bonus multiplier.
    /// </summary>
    [Serializable]
    public class AndarBaharPreResult  {
        public int number { get; set; }
        public int totalBet { get; set; }

        public int winAmount { get; set; }

        public int handId { get; set; }

        public int bonusX { get; set; }
    }
}
