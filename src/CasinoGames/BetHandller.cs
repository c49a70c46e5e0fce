/*
 * Takes chip placements on a betting table and keeps the local bet state, the balance display and
 * the server in step. Start picks a table layout by scene and routes clicks to OnClickOnPlaceBet
 * and OnLongPressOrRightClick, either through one BetClickDetector or through per-place callbacks
 * from BetUtility. Clicks, the keyboard repeat loop and most button actions pass CanBet and then
 * reach PlaceBet or PlaceBetForReBet. Those methods spawn chips, record undo entries and, in
 * auto-submit scenes, send the whole table with SubmitBetNew. _betData is the shared list of
 * places that bets, removals, undo, double-up and submissions all read, while the balance UI holds
 * totalBet and availableBalance. UpdateButtons recomputes the visible buttons from the
 * InGameManager flags after most changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// This class is used to handle the bets placed by the user.
    /// </summary>
    public class BetHandller : MonoBehaviour
    {
        /// <summary>
        /// Inspector references: the parent that BetUtility builds places under, the click detector
        /// used by roulette-style scenes, and the parent and prefab used to spawn chips.
        /// ShowLastBet passes the whole object on to each BetData.
        /// </summary>
        [Serializable]
        public class BettingPlaceData
        {
            public Transform betParentTransform;
            public BetClickDetector betClickDetector;
            public Transform chipsSpawnParent;
            public GameObject chipsPrefab;
        }

        /// <summary>
        /// Assigned in Awake, so the handler that woke last is the one other classes reach.
        /// </summary>
        public static BetHandller instance;
        [SerializeField] private BalaneUi _balanceUI;
        [SerializeField] private ButtonsUI _buttonsUI;

        /// <summary>
        /// One entry per betting place, built in Start by BetUtility for the current scene. Every
        /// lookup matches betNumber by exact string and takes the first match.
        /// </summary>
        [SerializeField] private List<BetData> _betData;
        /// <summary>
        /// Placements in the order made. Undo pops the last one, RemoveBet drops every entry for
        /// one place, and DeleteChips empties the list.
        /// </summary>
        [SerializeField] private List<UndoData> _undoData = new List<UndoData>();
        [SerializeField] private BettingPlaceData _bettingPlaceData;
        [SerializeField] private AmountChipsData _amountChipsData;
        /// <summary>
        /// Chip sprites by threshold, used only in Spin2WinProTimer and AndarBahar.
        /// OnBetPlaceOnNumber scans from the end, so with ascending amt values it picks the largest
        /// threshold the place total has reached.
        /// </summary>
        [SerializeField] private List<ChipsSpriteData> _chipsSpriteData;

        /// <summary>
        /// Inspector defaults, replaced in Start for manual-mode RouletteTimer rooms. The
        /// single-number cap covers splits, streets, the listed inside type indexes and DoubleUp.
        /// The outer cap covers the other type indexes. MIN_BET_ON_OUTER applies to any betNumber
        /// containing an underscore.
        /// </summary>
        public double MAX_BET_ON_SINGLE_NUMBER = 2000;
        public double MAX_BET_ON_OUTER_NUMBER = 5000;
        public int MIN_BET_ON_OUTER = 10;

        /// <summary>
        /// Optional; both UpdateTableText overloads do nothing when it is unassigned.
        /// </summary>
        [SerializeField] private Text tableText;
        [SerializeField] private PositionChangeData _positionChangeData;
        /// <summary>
        /// Marker that ToggleWinNumberHightLightEffect moves onto the winning place.
        /// </summary>
        [SerializeField] private GameObject token;
        [SerializeField] private GameObject winningScreenPanel;

        /// <summary>
        /// The string from the last background submit. SubmitBet sends only when its freshly built
        /// string differs from this one.
        /// </summary>
        private string _lastBet = "";
        /// <summary>
        /// The gameId at the last placement. UpdateButtons offers Prev Bet only while this differs
        /// from the current game.
        /// </summary>
        private string _lastBetGameId;
        /// <summary>
        /// The target of the ClearLastBet button, emptied after each use.
        /// </summary>
        private string _lastBetNumber;

        /// <summary>
        /// Read by CanBet and by keyboard polling. It is written only through ToggleBetting.
        /// </summary>
        private bool _isBettingAvailable;
        /// <summary>
        /// Captured once in Start, and every scene-dependent branch reads this copy.
        /// </summary>
        private Scenes _currentScene;

        /// <summary>
        /// Public flag. While it is true, the next action that calls ResetOldBet wipes the shown
        /// chips and does nothing else. Any placement clears it.
        /// </summary>
        public bool _isNeedToDeleteOldBets = false;

        private bool _canUseKeyBoardForBetting;
        public bool isRemoveBetActive;
        /// <summary>
        /// Together with _loopBetRoutine, tracks the one keyboard repeat coroutine so it can be
        /// stopped.
        /// </summary>
        private bool _isLoopRunning;
        private IEnumerator _loopBetRoutine;
        /// <summary>
        /// The last state applied by the highlight method. A repeat call with the same state is
        /// skipped unless it is forced.
        /// </summary>
        private bool _winningNumberHighLightStatus;

        private void Awake()
        {
            // Unity runs Awake before Start for scene objects, so instance is set before other
            // Start methods read it.
            instance = this;
        }

        private void Start()
        {
            // Decided once; a later platform or scene change is not rechecked.
            _canUseKeyBoardForBetting = CanUseKeyboardInputs();

            _currentScene = GameManager.instance.GetCurrentScene();
            BetData.CHIPS_PREFIX = "";
            // Only manual-mode RouletteTimer rooms enter here. If any downloaded room has
            // roulleteRoomId 36, all three limits are taken from the current room's data, not from
            // the matching room. Otherwise the inspector values stay.
            if (_currentScene == Scenes.RouletteTimer && GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                for (int i = 0; i < GameManager.instance.GetDownloadedRooms().Count; i++)
                {
                    if (GameManager.instance.GetDownloadedRooms()[i].roulleteRoomId == 36)
                    {
                        MAX_BET_ON_SINGLE_NUMBER = GameManager.instance.GetCurrentRoomData().max_bet_on_single_number;
                        MAX_BET_ON_OUTER_NUMBER = GameManager.instance.GetCurrentRoomData().max_bet_on_outer_number;
                        MIN_BET_ON_OUTER = GameManager.instance.GetCurrentRoomData().min_bet_on_outer;
                    }
                }
            }

            // The four roulette-style scenes share one click detector that reports betNumber
            // strings. The other layouts receive both callbacks per place from BetUtility. Any
            // scene not listed gets the FunTargetTimer layout.
            if (_currentScene == Scenes.AmericanRoulette || _currentScene == Scenes.RouletteTimer ||
                _currentScene == Scenes.FunCasino || _currentScene == Scenes.GoldenJackpot)
            {
                _betData = BetUtility.InitialiszeRouletteTable(_bettingPlaceData.betParentTransform);
                _bettingPlaceData.betClickDetector.Init(OnClickOnPlaceBet,
                    OnLongPressOrRightClick);
            }
            else if (_currentScene == Scenes.FunTarget)
            {
                _betData = BetUtility.InitializeFunTargetTable(_bettingPlaceData.betParentTransform,
                    OnClickOnPlaceBet,
                    OnLongPressOrRightClick);
            }
            else if (_currentScene == Scenes.Spin2WinProTimer)
            {
                _betData = BetUtility.InitializeSpin2WinProTimer(_bettingPlaceData.betParentTransform,
                    OnClickOnPlaceBet,
                    OnLongPressOrRightClick);
            }
            else if (_currentScene == Scenes.AndarBahar)
            {
                _betData = BetUtility.InitializeAndarBaharTimerInstance(_bettingPlaceData.betParentTransform,
                    OnClickOnPlaceBet,
                    OnLongPressOrRightClick);
            }
            else
            {
                _betData = BetUtility.InitializeFunTargetTimerTable(_bettingPlaceData.betParentTransform,
                    OnClickOnPlaceBet,
                    OnLongPressOrRightClick);
            }

            // Buttons report to HandleClickByEnum and HandleClickByString. Betting opens and the
            // minimum-bet text is shown only after the UI and chip data are initialised.
            _balanceUI.Init();
            _buttonsUI.Init(HandleClickByEnum, HandleClickByString);
            _amountChipsData.Init();
            ToggleBetting(true);
            UpdateTableText(TableTextType.MinBet);
            GetPosChangeData().Init();
            // The Golden Jackpot result panel starts hidden; ShowGoldenJackpotWinningPanel shows
            // it after a spin.
            if (winningScreenPanel != null)
            {
                winningScreenPanel.SetActive(false);
            }
        }

        public void OnUserBalanceUpdatedFromAdmin()
        {
            // Available balance is the wallet minus the chips already on the table. For example, a
            // wallet of 1000 with 150 bet shows 850.
            GetBalanceUI().availableBalance = PlayerDataManager.GetPlayerData().totalWallet - GetBalanceUI().totalBet;
            GetBalanceUI().UpdateAllText();
        }

        public void RemoveChipsOnReconnect()
        {
            // Destroys only the chip objects under the shared parent. Totals in _betData and the
            // balance are not changed here.
            CommonUtility.DeleteAllChild(_bettingPlaceData.chipsSpawnParent);
        }

        public Scenes GetCurrentScenes()
        {
            return _currentScene;
        }

        public PositionChangeData GetPosChangeData()
        {
            return _positionChangeData;
        }

        /// <summary>
        /// Number-key betting is off on Android and in AmericanRoulette, and on in every other
        /// case.
        /// </summary>
        private bool CanUseKeyboardInputs()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return false;
            }

            if (GameManager.instance.GetCurrentScene() == Scenes.AmericanRoulette)
            {
                return false;
            }

            return true;
        }

        public void ToggleBetting(bool isOn)
        {
            // Closing betting also stops any keyboard repeat loop. Opening it does not start one.
            _isBettingAvailable = isOn;
            if (_bettingPlaceData.betClickDetector != null)
            {
                _bettingPlaceData.betClickDetector.ToggleBetting(isOn);
            }

            if (!isOn)
            {
                ToggleLoopBetting(false);
            }
        }

        public void Update()
        {
            // Polled every frame.
            CheckKeyboardInput();
        }

        private void CheckKeyboardInput()
        {
            // Nothing runs while betting is closed or keys are disabled, so a running loop is not
            // stopped from here. ToggleBetting(false) stops it instead.
            if (!_isBettingAvailable || !_canUseKeyBoardForBetting)
            {
                return;
            }

            if (Input.anyKey)
            {
                // GetKeyDown is true only in the frame of the press, so a held key starts the loop
                // once. Later frames with any key held leave the loop running. Keys 1 to 9 bet on
                // "1" to "9".
                if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Alpha1))
                {
                    ToggleLoopBetting(true, "1");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad2) || Input.GetKeyDown(KeyCode.Alpha2))
                {
                    ToggleLoopBetting(true, "2");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad3) || Input.GetKeyDown(KeyCode.Alpha3))
                {
                    ToggleLoopBetting(true, "3");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad4) || Input.GetKeyDown(KeyCode.Alpha4))
                {
                    ToggleLoopBetting(true, "4");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Alpha5))
                {
                    ToggleLoopBetting(true, "5");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad6) || Input.GetKeyDown(KeyCode.Alpha6))
                {
                    ToggleLoopBetting(true, "6");
                }

                else if (Input.GetKeyDown(KeyCode.Keypad7) || Input.GetKeyDown(KeyCode.Alpha7))
                {
                    ToggleLoopBetting(true, "7");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad8) || Input.GetKeyDown(KeyCode.Alpha8))
                {
                    ToggleLoopBetting(true, "8");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad9) || Input.GetKeyDown(KeyCode.Alpha9))
                {
                    ToggleLoopBetting(true, "9");
                }
                else if (Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.Alpha0))
                {
                    // The 0 key bets on the place "10".
                    ToggleLoopBetting(true, "10");
                }
                else if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
                {
                    // Enter counts as a button press, so in manual mode it also spins.
                    SubmitBet(false, true);
                }
            }
            else
            {
                // Reached only when no key at all is held, which ends the repeat.
                ToggleLoopBetting(false);
            }
        }

        private void ToggleLoopBetting(bool isOn, string betNumber = "")
        {
            // Holding a number key starts one repeating coroutine. Pressing another number while
            // it runs keeps betting on the first number.
            if (isOn && !_isLoopRunning)
            {
                // The coroutine is kept so the same routine can be stopped later.
                _loopBetRoutine = WaitAndMakeBetsInLoop(betNumber);
                StartCoroutine(_loopBetRoutine);
            }
            else if (!isOn && _isLoopRunning)
            {
                if (_loopBetRoutine != null)
                {
                    StopCoroutine(_loopBetRoutine);
                }
            }

            _isLoopRunning = isOn;
        }

        /// <summary>
        /// The first bet lands at once. After 0.5 s a bet is placed every 0.1 s, so holding for 2 s
        /// gives roughly 17 clicks. Each one passes through OnClickOnPlaceBet, so its balance and
        /// limit checks refuse single bets without ending the loop.
        /// </summary>
        private IEnumerator WaitAndMakeBetsInLoop(string betNumber)
        {
            OnClickOnPlaceBet(betNumber);
            yield return new WaitForSeconds(.5f);
            while (true)
            {
                if (_isBettingAvailable)
                {
                    OnClickOnPlaceBet(betNumber);
                }
                else
                {
                    // Clears _isLoopRunning, so a later key press can start a new loop.
                    ToggleLoopBetting(false);
                    break;
                }

                yield return new WaitForSeconds(.1f);
            }
        }

        public BalaneUi GetBalanceUI()
        {
            return _balanceUI;
        }

        /// <summary>
        /// Runs when the wheel stops. A win shows the amount and the Take Bet button and leaves
        /// betting closed. A loss in a non-manual room reopens betting, and in take-bet mode the
        /// shown total is zeroed first.
        /// </summary>
        public void OnWheelAnimationEnded()
        {
            if (InGameManager.instance.GetResultData().winningAmount > 0)
            {
                _balanceUI.ShowWinAmount(InGameManager.instance.GetResultData().winningAmount);

                _buttonsUI.ShowTakeBetButton();
            }
            else
            {
                if (!GameManager.instance.GetCurrentRoomData().isManualMode)
                {
                    if (GameManager.instance.GetCurrentRoomData().IsTakeBetMode())
                    {
                        _balanceUI.UpdateTotalBet(0);
                    }

                    ToggleBetting(true);
                }
            }

            // The server's userBalance replaces the local available balance in every branch.
            _balanceUI.availableBalance = InGameManager.instance.GetResultData().userBalance;
            _balanceUI.UpdateAllText();

            // Outside manual and take-bet modes the local total is dropped after each round. In
            // take-bet mode it is kept after a win, and it was zeroed above only on a loss.
            if (!GameManager.instance.GetCurrentRoomData().isManualMode &&
                !GameManager.instance.GetCurrentRoomData().IsTakeBetMode())
            {
                _balanceUI.totalBet = 0;
            }


            // Started in every scene; the coroutine returns at once unless the scene is
            // GoldenJackpot and a panel is assigned.
            StartCoroutine(ShowGoldenJackpotWinningPanel());


            if (GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                // Manual rooms refresh the buttons 3 seconds later rather than now.
                StartCoroutine(DelayUpdateBtn());
            }
        }

        private IEnumerator DelayUpdateBtn()
        {
            yield return new WaitForSeconds(3);
            UpdateButtons();
        }

        /// <summary>
        /// Fills the result panel from the current result through EvenOddNumbers. Transform.Find
        /// returns null for a missing name, so each named child must exist under the panel.
        /// </summary>
        private IEnumerator ShowGoldenJackpotWinningPanel()
        {
            if (winningScreenPanel != null && _currentScene == Scenes.GoldenJackpot)
            {
                winningScreenPanel.SetActive(true);

                HistoryData historyData = new HistoryData(InGameManager.instance.GetResultData().number,
                    InGameManager.instance.GetResultData().bonus.ToString());
                EvenOddNumbers evenOddNumbers = new EvenOddNumbers(historyData, _currentScene);

                Transform panelTransform = winningScreenPanel.transform;
                panelTransform.Find("NumberText").GetComponent<Text>().text = evenOddNumbers.number;
                panelTransform.Find("OddEventText").GetComponent<Text>().text = evenOddNumbers.evenOdd;
                panelTransform.Find("Result").GetComponent<Text>().text = evenOddNumbers.halfRange;
                panelTransform.Find("Result (1)").GetComponent<Text>().text = evenOddNumbers.dozenRange;
                panelTransform.Find("Col").GetComponent<Text>().text = evenOddNumbers.colNumber;

                panelTransform.Find("ColorImg").GetComponent<Image>().color = evenOddNumbers.colorCode;

                // The null-conditional call skips the history scroll when no HistoryUiManager
                // instance exists.
                HistoryUiManager.instance?.SetHistoryScrollRectNormalizedPosition();

                // The panel stays up for 3 seconds, then hides.
                yield return new WaitForSeconds(3);

                winningScreenPanel.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the button bar. An unclaimed win from a game other than the current one shows
        /// Take Bet. Inside the betting window before submission, the bar shows Prev Bet when
        /// nothing was placed this game and it is affordable, Submit when chips are down, or
        /// nothing. Outside that window every button is hidden.
        /// </summary>
        public void UpdateButtons()
        {
            Flags flags = InGameManager.instance.GetFlags();
            ResultData resultData = InGameManager.instance.GetResultData();

            // BullRace, CarRace and PingPong keep the bet-place buttons on. Other game types
            // switch them off here and back on only inside the betting window with chips down.
            if (GameManager.instance.GetCurrentRoomData().gameType == GameTypes.BullRace ||
                GameManager.instance.GetCurrentRoomData().gameType == GameTypes.CarRace ||
                GameManager.instance.GetCurrentRoomData().gameType == GameTypes.PingPong)
            {
                //For Video games , bet place buttons are always on
            }
            else
            {
                _buttonsUI.ToggleBetPlaceButtons(false);
            }

            if (flags.IsRewardAvailableToClaim && resultData.winningAmount > 0)
            {
                // A win whose lastGameId equals the current gameId shows nothing here.
                if (InGameManager.instance.GetResultData().lastGameId != InGameManager.instance.GetTableRoomDetails()
                        .gameId)
                {
                    _balanceUI.ShowWinAmount(resultData.winningAmount);
                    _buttonsUI.ShowTakeBetButton();
                }
            }
            else
            {
                if (flags.IsTimeAvailableToBet && !flags.IsBetSubmited)
                {
                    // The ids differ when no placement was made in this game yet, which is the
                    // case where last round's bets can be replayed.
                    if (InGameManager.instance.GetTableRoomDetails().gameId !=
                        _lastBetGameId) //Prev bet is available .
                    {
                        if (InGameManager.instance.CanApplyPreviousBet(GetBalanceUI()
                                .availableBalance)) //if user can make prev bet
                        {
                            _buttonsUI.ShowPrevBetButton();
                        }
                    }
                    else if (_balanceUI.totalBet > 0) //Submit bet is Avaialble
                    {
                        _buttonsUI.ShowBetSubmitButtons();
                    }
                    else //No bet is available
                    {
                        _buttonsUI.HideAll();
                    }

                    if (GameManager.instance.GetCurrentRoomData().gameType == GameTypes.BullRace ||
                        GameManager.instance.GetCurrentRoomData().gameType == GameTypes.CarRace ||
                        GameManager.instance.GetCurrentRoomData().gameType == GameTypes.PingPong)
                    {
                        //For Video games , bet place buttons are always on
                        _buttonsUI.ToggleBetPlaceButtons(true);
                    }
                    else
                    {
                        _buttonsUI.ToggleBetPlaceButtons(_balanceUI.totalBet > 0);
                    }
                }
                else
                {
                    _buttonsUI.HideAll();
                }
            }
        }

        /// <summary>
        /// Places one chip on one place. In RouletteTimer and GoldenJackpot with remove mode armed
        /// and chips down, the click removes that place instead. Otherwise the checks run in order:
        /// CanBet, one chip against the balance, the outer minimum, then ResetOldBet. Splits (type
        /// 50) and streets (type 51) spread the chip over their member numbers. Every other type
        /// goes to PlaceBet after its limit check.
        /// </summary>
        public void OnClickOnPlaceBet(string m_betNumber)
        {
            // With totalBet at 0 the click falls through to a normal bet, even in remove mode.
            if (isRemoveBetActive && GetBalanceUI().totalBet != 0)
            {
                if (_currentScene == Scenes.RouletteTimer || _currentScene == Scenes.GoldenJackpot)
                {
                    RemoveBet(m_betNumber);
                    return;
                }
            }

            if (!CanBet())
            {
                return;
            }

            // An accepted click hides the last round's winning-number highlight.
            ToggleWinNumberHightLightEffect(false);

            // Only one chip is compared here. Splits and streets check the multiplied amount again
            // below.
            if (_amountChipsData.selectedAmount > _balanceUI.availableBalance)
            {
                InGameUiManager.instance.ShowStripMessage("You don't have enough chips to bet");
                return;
            }

            // Any betNumber containing '_' is held to the outer minimum. For example, a chip of 5
            // against a minimum of 10 is refused with a message.
            if (m_betNumber.Contains("_") && _amountChipsData.selectedAmount < MIN_BET_ON_OUTER)
            {
                InGameUiManager.instance.ShowStripMessage("Outer min bet limit is " + MIN_BET_ON_OUTER);
                return;
            }

            // Null when no place has this string. Every branch below then checks for null, so
            // nothing is placed.
            BetData betData = _betData.Where(x => x.betNumber == m_betNumber).FirstOrDefault();

            // If the previous round's chips were still shown, this click only clears them, and the
            // player must click again to bet.
            if (ResetOldBet())
            {
                return;
            }


            if (betData != null && betData.betTypeIndex == "50") //Splits
            {
                // The limit compares the split place's own total plus one chip.
                if (betData.totalBetAmt + _amountChipsData.selectedAmount > MAX_BET_ON_SINGLE_NUMBER)
                {
                    InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    Debug.LogError("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    return;
                }

                // "4_5" gives the parts "4" and "5". With a chip of 10 the balance must hold 20,
                // and each part is charged 10 and placed on its own number place.
                string[] splits = betData.betNumber.Split('_');
                if (GetBalanceUI().availableBalance >= _amountChipsData.selectedAmount * splits.Length)
                {
                    for (int i = 0; i < splits.Length; i++)
                    {
                        string betNumber = splits[i];
                        BetData splitBetData = _betData.Where(x => x.betNumber == betNumber).FirstOrDefault();
                        // Charging before each placement means the update sent with the last part
                        // already carries the full total.
                        _balanceUI.OnPlaceBet(_amountChipsData.selectedAmount);
                        // Only the last part is placed with isLastInBatch true. In
                        // auto-submit scenes the server is therefore sent one update after all
                        // parts are placed, not one per part.
                        var isLast = i == splits.Length - 1;
                        PlaceBetForReBet(splitBetData, _amountChipsData.selectedAmount, isLast);
                    }

                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    UpdateButtons();
                    if (_currentScene == Scenes.AmericanRoulette)
                    {
                        UpdateTableText(TableTextType.MinBet);
                    }
                }
                else
                {
                    Debug.LogError("AvailableBalance balance is less : " + GetBalanceUI().availableBalance);
                }

                return;
            }

            if (betData != null && betData.betTypeIndex == "51") //Streets
            {
                if (betData.totalBetAmt + _amountChipsData.selectedAmount > MAX_BET_ON_SINGLE_NUMBER)
                {
                    InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    Debug.LogError("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                    return;
                }

                // Streets use 's' as the separator: "1s2s3" gives three parts, so a chip of 10
                // needs 30 available.
                string[] splits = betData.betNumber.Split('s');
                if (GetBalanceUI().availableBalance >= _amountChipsData.selectedAmount * splits.Length)
                {
                    for (int i = 0; i < splits.Length; i++)
                    {
                        string betNumber = splits[i];
                        BetData streetsBetData = _betData.Where(x => x.betNumber == betNumber).FirstOrDefault();
                        _balanceUI.OnPlaceBet(_amountChipsData.selectedAmount);
                        var isLast = i == splits.Length - 1;
                        PlaceBetForReBet(streetsBetData, _amountChipsData.selectedAmount, isLast);
                    }

                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    UpdateButtons();
                    if (_currentScene == Scenes.AmericanRoulette)
                    {
                        UpdateTableText(TableTextType.MinBet);
                    }
                }
                else
                {
                    Debug.LogError("Available Balance is:" + GetBalanceUI().availableBalance + " Need more than:" +
                                   _amountChipsData.selectedAmount * splits.Length);
                }

                return;
            }


            if (betData != null) //Others
            {
                // These type indexes use the single-number cap. In Spin2WinProTimer and
                // AndarBahar, a betNumber longer than two characters must also stay within the
                // outer cap.
                if (betData.betTypeIndex == "0" || betData.betTypeIndex == "4" || betData.betTypeIndex == "10" ||
                    betData.betTypeIndex == "11" || betData.betTypeIndex == "12"
                    || betData.betTypeIndex == "31" || betData.betTypeIndex == "32" || betData.betTypeIndex == "33")
                {
                    if (_currentScene == Scenes.Spin2WinProTimer || _currentScene == Scenes.AndarBahar)
                    {
                        if (betData.betNumber.Length > 2)
                        {
                            if (betData.totalBetAmt + _amountChipsData.selectedAmount > MAX_BET_ON_OUTER_NUMBER)
                            {
                                InGameUiManager.instance.ShowStripMessage("Maximum Bet is " +
                                                                          MAX_BET_ON_OUTER_NUMBER);
                                Debug.LogError("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                                return;
                            }
                        }
                    }

                    if (betData.totalBetAmt + _amountChipsData.selectedAmount > MAX_BET_ON_SINGLE_NUMBER)
                    {
                        InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                        Debug.LogError("Maximum Bet is " + MAX_BET_ON_SINGLE_NUMBER);
                        return;
                    }
                }
                else
                {
                    // Every other type index uses the outer cap. For example, 4990 on the place
                    // plus a chip of 20 is refused at a cap of 5000.
                    if (betData.totalBetAmt + _amountChipsData.selectedAmount > MAX_BET_ON_OUTER_NUMBER)
                    {
                        InGameUiManager.instance.ShowStripMessage("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                        Debug.LogError("Maximum Bet is " + MAX_BET_ON_OUTER_NUMBER);
                        return;
                    }
                }

                // The balance is charged before PlaceBet, so an auto-submit from inside PlaceBet
                // reports the new total.
                _balanceUI.OnPlaceBet(_amountChipsData.selectedAmount);
                PlaceBet(betData, _amountChipsData.selectedAmount);
                SoundManager.instance.PlaySound(SoundTypes.Chips);
                UpdateButtons();
                if (_currentScene == Scenes.AmericanRoulette)
                {
                    UpdateTableText(TableTextType.MinBet);
                }
            }
        }


        /// <summary>
        /// Puts one amount on one place. It spawns the chip object on first use, records an undo
        /// entry, raises the place total, updates the last-bet trackers and chip sprite, and sends
        /// the full table in auto-submit scenes. It never touches the balance, which callers
        /// charge. A null betData is ignored.
        /// </summary>
        private void PlaceBet(BetData betData, double amt, bool isAssigningPrevBet = false)
        {
            if (betData != null)
            {
                if (betData.chips == null)
                {
                    // Chips normally go under the shared spawn parent, so RemoveChipsOnReconnect
                    // and ShowLastBet can clear them together. Spin2WinProTimer and AndarBahar
                    // parent them to the place's number object.
                    Transform spwanpos = _bettingPlaceData.chipsSpawnParent;
                    if (_currentScene == Scenes.Spin2WinProTimer || _currentScene == Scenes.AndarBahar)
                    {
                        spwanpos = betData.numberObj.transform;
                    }

                    betData.chips = Instantiate(_bettingPlaceData.chipsPrefab, spwanpos);
                    // Set after parenting, so the world position comes from the place's spawn
                    // point.
                    betData.chips.transform.position = betData.GetChipsSpawnPos();
                    betData.chipsText = betData.chips.transform.Find("Text").GetComponent<Text>();
                }

                // Every placement adds its own undo entry, including each part of a split and each
                // place of a group bet.
                _undoData.Add(new UndoData(betData, amt));
                betData.OnClickOnPlaceBet(amt);
                // Records that this game now has a bet, which hides Prev Bet in UpdateButtons.
                _lastBetGameId = InGameManager.instance.GetTableRoomDetails().gameId;
                // With isAssigningPrevBet set, the clear-last-bet target is left unchanged.
                if (!isAssigningPrevBet)
                {
                    _lastBetNumber = betData.betNumber;
                }


                // The chips now belong to this round, so ResetOldBet will not wipe them.
                _isNeedToDeleteOldBets = false;
                OnBetPlaceOnNumber(betData);
                // && binds tighter than ||, so only RouletteTimer depends on manual mode. The
                // other four scenes send on every placement.
                if (_currentScene == Scenes.RouletteTimer && !GameManager.instance.GetCurrentRoomData().isManualMode ||
                    _currentScene == Scenes.GoldenJackpot || _currentScene == Scenes.Spin2WinProTimer ||
                    _currentScene == Scenes.FunTarget || _currentScene == Scenes.AndarBahar)
                {
                    SubmitBetNew();
                }
            }
        }

        /// <summary>
        /// Batch version of PlaceBet. The update is sent only when isLastInBatch is set,
        /// _lastBetNumber is always moved, and only Spin2WinProTimer parents chips to the number
        /// object.
        /// </summary>
        private void PlaceBetForReBet(BetData betData, double amt, bool isLastInBatch = false)
        {
            if (betData != null)
            {
                if (betData.chips == null)
                {
                    Transform spwanpos = _bettingPlaceData.chipsSpawnParent;
                    if (_currentScene == Scenes.Spin2WinProTimer)
                    {
                        spwanpos = betData.numberObj.transform;
                    }

                    betData.chips = Instantiate(_bettingPlaceData.chipsPrefab, spwanpos);
                    betData.chips.transform.position = betData.GetChipsSpawnPos();
                    betData.chipsText = betData.chips.transform.Find("Text").GetComponent<Text>();
                }

                _undoData.Add(new UndoData(betData, amt));
                betData.OnClickOnPlaceBet(amt);
                _lastBetGameId = InGameManager.instance.GetTableRoomDetails().gameId;
                _lastBetNumber = betData.betNumber;

                _isNeedToDeleteOldBets = false;
                OnBetPlaceOnNumber(betData);
                if (isLastInBatch)
                {
                    if (_currentScene == Scenes.RouletteTimer && !GameManager.instance.GetCurrentRoomData().isManualMode ||
                        _currentScene == Scenes.GoldenJackpot || _currentScene == Scenes.Spin2WinProTimer ||
                        _currentScene == Scenes.FunTarget || _currentScene == Scenes.AndarBahar)
                    {
                        SubmitBetNew();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the chip sprite for the place total, scanning from the last threshold. With
        /// thresholds 1, 10 and 100, a total of 45 gets the 10 sprite. A total below every
        /// threshold gets the first sprite. Other scenes keep their chip image.
        /// </summary>
        public void OnBetPlaceOnNumber(BetData betData)
        {
            if (_currentScene == Scenes.Spin2WinProTimer || _currentScene == Scenes.AndarBahar)
            {
                if (_chipsSpriteData.Count > 0)
                {
                    for (int i = _chipsSpriteData.Count - 1; i >= 0; i--)
                    {
                        if (betData.totalBetAmt >= _chipsSpriteData[i].amt)
                        {
                            betData.UpdateChipsImage(_chipsSpriteData[i].spirte);
                            return;
                        }
                    }

                    betData.UpdateChipsImage(_chipsSpriteData[0].spirte);
                }
            }
        }


        public void OnLongPressOrRightClick(string m_betNumber)
        {
            // A long press or right click removes the whole stack on that place, not one chip.
            RemoveBet(m_betNumber);
        }

        /// <summary>
        /// Removes every chip on one place. The balance is adjusted through OnRemoveBet, and all
        /// undo entries for the place are dropped so a later Undo cannot add their amounts back.
        /// Outside manual mode the table is resent.
        /// </summary>
        public void RemoveBet(string m_betNumber)
        {
            if (!CanBet())
            {
                return;
            }

            BetData betData = _betData.Where(x => x.betNumber == m_betNumber).FirstOrDefault();
            if (betData != null)
            {
                _balanceUI.OnRemoveBet(betData);
                betData.RemoveBet();
                _undoData.RemoveAll(u => u.betData == betData);
                UpdateButtons();
                if (!GameManager.instance.GetCurrentRoomData().isManualMode)
                {
                    SubmitBetNew();
                }
            }
        }

        /// <summary>
        /// Refuses betting during multi-touch, for blocked or bet-locked accounts, while betting is
        /// closed, while a screen overlaps, after submission, outside the betting window, or while
        /// a reward is unclaimed. The account checks show their message on every refused call.
        /// </summary>
        private bool CanBet()
        {
            // A bet is refused while two or more touches are active.
            if (Input.touchCount > 1)
            {
                return false;
            }

            // A blocked account shows the close-app message and refuses betting.
            if (PlayerDataManager.GetPlayerData().isAccountBlock)
            {
                InGameUiManager.instance.ShowMessage(
                    "Your account is blocked by admin, please contact with admin to unlock your account",
                    () => { GameManager.instance.CloseApplicationInLoop(); }, "Ok");
                return false;
            }
            else if (PlayerDataManager.GetPlayerData().isBetLock)
            {
                InGameUiManager.instance.ShowMessage("You cannot submit bet please contact with admin", null, "Ok");
                return false;
            }

            Flags flags = InGameManager.instance.GetFlags();

            if (!_isBettingAvailable || InGameUiManager.instance.IsScreenOverlapping() || flags.IsBetSubmited ||
                !flags.IsTimeAvailableToBet ||
                flags.IsRewardAvailableToClaim)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// String events from ButtonsUI; unknown names are only logged.
        /// </summary>
        public void HandleClickByString(string eventName)
        {
            switch (eventName)
            {
                case "odd":
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    PlaceBetOnOddEvenNumber(true);
                    break;

                case "even":
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    PlaceBetOnOddEvenNumber(false);
                    break;

                case "undo":
                    Undo();
                    break;

                case "upper":
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    PlaceBetOnUpperOrLower(true);
                    break;

                case "lower":
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    PlaceBetOnUpperOrLower(false);
                    break;

                default:
                    Debug.LogError("Unhandled event name found - " + eventName);
                    break;
            }
        }

        /// <summary>
        /// Pops the most recent entry and gives its amount back. For example, after entries of 10
        /// then 50, the first Undo returns 50 and the second returns 10. The entry is removed even
        /// when its place is null, and the table is resent in manual mode as well.
        /// </summary>
        public void Undo()
        {
            if (!CanBet())
            {
                return;
            }

            if (_undoData.Count > 0)
            {
                UndoData undoData = _undoData[_undoData.Count - 1];
                GetBalanceUI().totalBet -= undoData.amt;
                GetBalanceUI().availableBalance += undoData.amt;
                GetBalanceUI().UpdateAllText();
                _undoData.RemoveAt(_undoData.Count - 1);
                if (undoData.betData != null)
                {
                    undoData.betData.Undo(undoData.amt);
                    SubmitBetNew();
                }
            }
        }

        private void PlaceBetOnUpperOrLower(bool isUpper)
        {
            if (!CanBet())
            {
                return;
            }

            if (ResetOldBet())
            {
                return;
            }

            // The selected amount on each matching place. This total is checked against the
            // balance and charged once before the loop, so the updates that PlaceBet sends in
            // auto-submit scenes carry it.
            double totalAmt = _betData.Count(x => (int.Parse(x.betNumber) <= 6) == isUpper) * _amountChipsData.selectedAmount;
            // A refusal here is only logged, unlike single bets, which show a strip message.
            if (_balanceUI.availableBalance < totalAmt)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }

            // The per-place PlaceBet calls below do not touch the balance, so the whole amount is
            // deducted here in one step.
            GetBalanceUI().OnPlaceBet(totalAmt);

            // Every betNumber must parse as an integer or int.Parse throws. Numbers 6 and below
            // count as upper and numbers above 6 as lower.
            for (int i = 0; i < _betData.Count; i++)
            {
                int num = int.Parse(_betData[i].betNumber);
                if ((isUpper && num <= 6) || (!isUpper && num > 6))
                {
                    PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                }
            }

            UpdateButtons();
        }

        /// <summary>
        /// ButtonEvent actions. RemoveBet only arms remove mode for later clicks, and ClearLastBet
        /// removes the whole stack of the last place.
        /// </summary>
        public void HandleClickByEnum(ButtonEvent buttonEvent)
        {
            switch (buttonEvent)
            {
                case ButtonEvent.SubmitBet:
                    SoundManager.instance.PlaySound(SoundTypes.Chips);
                    SubmitBet(false, true);
                    break;
                case ButtonEvent.DoubleUp:
                    DoubleUp();
                    break;
                case ButtonEvent.PrevBet:
                    PrevBetNew();
                    break;
                case ButtonEvent.TakeBet:
                    SoundManager.instance.PlaySound(SoundTypes.TakeBet);
                    TakeBet();
                    break;
                case ButtonEvent.Clear:
                    SoundManager.instance.PlaySound(SoundTypes.ClearChips);
                    ClearChips();
                    break;
                case ButtonEvent.ClearLastBet:
                    if (!string.IsNullOrEmpty(_lastBetNumber))
                    {
                        SoundManager.instance.PlaySound(SoundTypes.ClearChips);
                        RemoveBet(_lastBetNumber);
                    }

                    // Emptied even when nothing was removed, so ClearLastBet acts once per
                    // placement.
                    _lastBetNumber = "";
                    break;
                case ButtonEvent.RemoveBet:
                    isRemoveBetActive = true;
                    break;
            }
        }

        /// <summary>
        /// Sends the table without marking it submitted or changing buttons, and keeps the string
        /// in _lastBet. It is skipped after submission, with a reward pending, or with nothing bet.
        /// Manual rooms use submitManualBet; others use submitBet while the state is "betting" and
        /// submitBetFinal after that.
        /// </summary>
        public void SubmitBetInBackground()
        {
            // Cleared first, so an early return leaves no old string and a later SubmitBet will
            // send.
            _lastBet = "";
            if (InGameManager.instance.GetFlags().IsBetSubmited || InGameManager.instance.GetFlags()
                    .IsRewardAvailableToClaim ||
                GetBalanceUI().totalBet <= 0)
            {
                return;
            }

            // Summed from the places rather than taken from totalBet, so a nonzero total with no
            // chips on any place is not sent.
            double totalBetAmt = 0;
            for (int i = 0; i < _betData.Count; i++)
            {
                totalBetAmt += _betData[i].totalBetAmt;
            }

            if (totalBetAmt <= 0)
            {
                return;
            }

            _lastBet = BetUtility.ParseBetIntoServerReadableForm(_betData, _currentScene, GetBalanceUI().totalBet);
            string connectionName = "";
            if (GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                connectionName = "submitManualBet";
            }
            else
            {
                connectionName = InGameManager.instance.GetCurrentState() == "betting"
                    ? "submitBet"
                    : "submitBetFinal";
            }
            
            SocketController.instance.SendToSocketServer(connectionName, _lastBet);
        }

        /// <summary>
        /// Final submission. Unless forced, it is skipped after a submit or with nothing bet. It
        /// sends only when the table string differs from the last background send, yet marks the
        /// bet submitted either way, which makes CanBet refuse further bets. A button press in
        /// manual mode also spins and clears the shown win.
        /// </summary>
        public void SubmitBet(bool isForceSubmit = false, bool isClickByButton = false)
        {
            if (!isForceSubmit)
            {
                if (InGameManager.instance.GetFlags().IsBetSubmited || GetBalanceUI().totalBet <= 0)
                {
                    return;
                }
            }

            double totalBetAmt = 0;
            for (int i = 0; i < _betData.Count; i++)
            {
                totalBetAmt += _betData[i].totalBetAmt;
            }

            if (totalBetAmt <= 0)
            {
                return;
            }

            string lastBet = BetUtility.ParseBetIntoServerReadableForm(_betData, _currentScene, GetBalanceUI().totalBet);

            if (lastBet != _lastBet)
            {
                string connectionName = "";
                if (GameManager.instance.GetCurrentRoomData().isManualMode)
                {
                    connectionName = "submitManualBet";
                }
                else
                {
                    connectionName = "updateBet";
                }

                SocketController.instance.SendToSocketServer(connectionName, lastBet);
            }

            // Set even when nothing was sent because the string matched the background submit.
            InGameManager.instance.GetFlags().IsBetSubmited = true;
            UpdateButtons();

            if (isClickByButton && GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                InGameUiManager.instance.GetManualModeUI().Spin();
                GetBalanceUI().ShowWinAmount(0);
            }
        }

        public void SubmitBetNew()
        {
            // Sends the full table with the current total, without checking flags or totals.
            SocketController.instance.SendToSocketServer("updateBet", BetUtility.ParseBetIntoServerReadableForm(_betData, _currentScene, GetBalanceUI().totalBet));
        }

        public void CancelBet(string betNumber, string betAmount = "")
        {
            // The payload holds the room id and the given strings; betAmount defaults to empty.
            // Local chips and balance are not changed here.
            var data = new
            {
                roomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId,
                betNumber = betNumber,
                betAmount = betAmount
            };

            SocketController.instance.SendToSocketServer("cancelBet", JsonUtility.ParseIntoString(data));
        }

        private void TakeBet()
        {
            ToggleWinNumberHightLightEffect(false);
            // Only sends the request with the room id. Local chips and balance are not changed
            // here.
            var data = new
            {
                roomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId
            };

            SocketController.instance.SendToSocketServer("takeBet", JsonUtility.ParseIntoString(data));
        }

        private void DoubleUp()
        {
            // The button sound plays only for FunTargetTimer, and it plays even when doubling is
            // then refused.
            if (GameManager.instance.GetCurrentRoomData().gameType == GameTypes.FunTargetTimer)
            {
                SoundManager.instance.PlaySound(SoundTypes.Buttons);
            }

            if (!CanDoubleUp())
            {
                Debug.LogError("Cannot use double Up here");
                return;
            }

            // Each place doubles itself and refreshes its sprite; the balance UI totals are
            // doubled once afterwards.
            for (int i = 0; i < _betData.Count; i++)
            {
                _betData[i].DoubleUp();
                OnBetPlaceOnNumber(_betData[i]);
            }

            _balanceUI.DoubleUp();

            // Manual rooms are not resent here.
            if (!GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                SubmitBetNew();
            }
        }

        /// <summary>
        /// Needs CanBet and available balance at least equal to the current total, so 300 on the
        /// table needs 300 more. Any single place over the single-number cap after doubling refuses
        /// the whole table, for example 1200 doubled to 2400 against 2000.
        /// </summary>
        private bool CanDoubleUp()
        {
            if (!CanBet())
            {
                return false;
            }

            if (GetBalanceUI().totalBet > GetBalanceUI().availableBalance)
            {
                return false;
            }

            for (int i = 0; i < _betData.Count; i++)
            {
                if (_betData[i].totalBetAmt * 2 > MAX_BET_ON_SINGLE_NUMBER)
                {
                    return false;
                }
            }

            return true;
        }

        public void PlaceBetColorWise(int colorCode)
        {
            //0 - red
            //1 - green
            //2 - black
            string[] reds = { "1", "3", "7", "9" };
            string[] greens = { "10", "5" };
            string[] blacks = { "2", "4", "6", "8" };

            // Any code other than 0 or 1 falls to the third list.
            string[] arrToUse = null;
            if (colorCode == 0)
            {
                arrToUse = reds;
            }
            else if (colorCode == 1)
            {
                arrToUse = greens;
            }
            else
            {
                arrToUse = blacks;
            }

            Debug.Log("cu = " + colorCode + "  data = " + JsonUtility.ParseIntoString(arrToUse));

            if (!CanBet())
            {
                return;
            }

            if (ResetOldBet())
            {
                return;
            }


            // The cost is list length times the chip, so four entries with a chip of 10 cost 40.
            double totalAmt = arrToUse.Length * _amountChipsData.selectedAmount;
            if (_balanceUI.availableBalance < totalAmt)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }

            // Charged before the places, so the updates that PlaceBet sends carry the total.
            GetBalanceUI().OnPlaceBet(totalAmt);
            for (int i = 0; i < _betData.Count; i++)
            {
                // Contains compares whole strings, so "10" matches only the place "10" and not
                // "1".
                if (arrToUse.Contains(_betData[i].betNumber))
                {
                    PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                }
            }

            UpdateButtons();
        }

        private void PlaceBetOnOddEvenNumber(bool isOddNumber)
        {
            if (!CanBet())
            {
                return;
            }

            if (ResetOldBet())
            {
                return;
            }

            // A truncating half-count: 11 places give 5 times the selected amount, whatever the
            // real number of odd or even entries.
            double totalAmt = _betData.Count / 2 * _amountChipsData.selectedAmount;
            if (_balanceUI.availableBalance < totalAmt)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }

            // Charged before the places, so the updates that PlaceBet sends carry the total.
            GetBalanceUI().OnPlaceBet(totalAmt);
            for (int i = 0; i < _betData.Count; i++)
            {
                // Any non-numeric betNumber on this table makes int.Parse throw partway through.
                // By then some chips are already placed, and the balance is already charged.
                int num = int.Parse(_betData[i].betNumber);
                // Zero counts as even under this test.
                if (num % 2 == 0)
                {
                    if (!isOddNumber) //even
                    {
                        PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                    }
                }
                else if (isOddNumber)
                {
                    PlaceBet(_betData[i], _amountChipsData.selectedAmount);
                }
            }

            UpdateButtons();
        }

        /// <summary>
        /// Replays last round's bets. After the checks it clears the current chips, charges
        /// prevBetTotal once, then places each history entry through PlaceBet, which may send once
        /// per entry in auto-submit scenes.
        /// </summary>
        private void PrevBet()
        {
            if (!CanBet())
            {
                return;
            }

            List<BetHistory> data = InGameManager.instance.GetPrevBetsToPlay();
            if (data == null || data.Count <= 0)
            {
                Debug.LogError("Bet History is null or cotains 0 elements is Null = " + (data == null));
                return;
            }

            // Compared against the balance before the current chips are cleared.
            if (InGameManager.instance.prevBetTotal > _balanceUI.availableBalance)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }

            if (ResetOldBet())
            {
                return;
            }

            // The current chips are removed first, so the replay is not stacked on top of them.
            DeleteChips();
            _balanceUI.OnPlaceBet(InGameManager.instance.prevBetTotal);
            for (int i = 0; i < data.Count; i++)
            {
                BetHistory bet = data[i];
                BetData betData = _betData.Where(x => x.betNumber == bet.betPosition).FirstOrDefault();
                PlaceBet(betData, bet.betAmount);
            }

            // Set here as well, so Prev Bet stays hidden for this game even when no entry matched
            // a place.
            _lastBetGameId = InGameManager.instance.GetTableRoomDetails().gameId;
            if (_currentScene == Scenes.AmericanRoulette)
            {
                UpdateTableText(TableTextType.MinBet);
            }
            ToggleWinNumberHightLightEffect(false);

            UpdateButtons();
        }

        /// <summary>
        /// Same replay as PrevBet, but through PlaceBetForReBet, so auto-submit scenes send one
        /// update with the last entry.
        /// </summary>
        private void PrevBetNew()
        {
            if (!CanBet())
            {
                return;
            }

            List<BetHistory> data = InGameManager.instance.GetPrevBetsToPlay();
            if (data == null || data.Count <= 0)
            {
                Debug.LogError("Bet History is null or cotains 0 elements is Null = " + (data == null));
                return;
            }

            if (InGameManager.instance.prevBetTotal > _balanceUI.availableBalance)
            {
                Debug.LogError("You don't have enough chips to bet");
                return;
            }

            if (ResetOldBet())
            {
                return;
            }

            DeleteChips();
            _balanceUI.OnPlaceBet(InGameManager.instance.prevBetTotal);
            for (int i = 0; i < data.Count; i++)
            {
                BetHistory bet = data[i];
                BetData betData = _betData.Where(x => x.betNumber == bet.betPosition).FirstOrDefault();
                var isLast = i == data.Count - 1;
                PlaceBetForReBet(betData, bet.betAmount, isLast);
            }

            _lastBetGameId = InGameManager.instance.GetTableRoomDetails().gameId;
            if (_currentScene == Scenes.AmericanRoulette)
            {
                UpdateTableText(TableTextType.MinBet);
            }
            ToggleWinNumberHightLightEffect(false);

            UpdateButtons();
        }

        /// <summary>
        /// Returns true only when stale chips were actually removed, and callers then drop their
        /// own action. The flag is cleared either way, so at most one action is swallowed.
        /// </summary>
        public bool ResetOldBet()
        {
            bool isDeleted = false;
            if (_isNeedToDeleteOldBets)
            {
                isDeleted = DeleteChips();
                // The total and the shown win are zeroed; availableBalance is left as it is.
                GetBalanceUI().totalBet = 0;
                GetBalanceUI().UpdateAllText();
                GetBalanceUI().ShowWinAmount(0);
            }

            _isNeedToDeleteOldBets = false;

            return isDeleted;
        }

        private void ClearChips()
        {
            // The balance UI is told of the cancel before DeleteChips sets totalBet to 0 and
            // empties the undo list.
            _balanceUI.OnCancelBet();
            DeleteChips();
            UpdateButtons();

            if (!GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                SubmitBetNew();
            }
        }

        /// <summary>
        /// Clears every place, the hand id text, the total and the undo list, but not
        /// availableBalance. Returns whether any place reported a deletion.
        /// </summary>
        public bool DeleteChips()
        {
            bool isDeleted = false;
            InGameManager.instance.SetHandIdText("");
            for (int i = 0; i < _betData.Count; i++)
            {
                if (_betData[i].DeleteBet())
                {
                    isDeleted = true;
                }
            }

            GetBalanceUI().totalBet = 0;
            _undoData.Clear();
            _balanceUI.UpdateAllText();
            return isDeleted;
        }

        public void OnTakeBetSuccess(double m_availableBalance, double m_winAmt)
        {
            DeleteChips();
            GetBalanceUI().totalBet = 0;
            // The server figure becomes both the stored wallet and the on-screen available
            // balance.
            PlayerDataManager.GetPlayerData().totalWallet = m_availableBalance;
            GetBalanceUI().availableBalance = m_availableBalance;

            GetBalanceUI().UpdateAllText();
            GetBalanceUI().ShowWinAmount(0);
            GetBalanceUI().ToggleWinAmtAnim(true, m_winAmt, m_availableBalance);
            _buttonsUI.HideAll();
            // Buttons stay hidden through the win animation. Invoke finds UpdateButtons by its
            // name string, so the method must keep that name.
            Invoke("UpdateButtons", BalaneUi.WIN_ANIM_TIME);
        }

        /// <summary>
        /// Highlights only the place whose betNumber equals winNum and moves the token onto it;
        /// every other place is switched off. With isShow false every place is cleared. Because an
        /// unchanged state is skipped, showing a different winning number while one is shown needs
        /// isForceFullyChange.
        /// </summary>
        public void ToggleWinNumberHightLightEffect(bool isShow, string winNum = "", bool isForceFullyChange = false)
        {
            if (!isForceFullyChange)
            {
                if (_winningNumberHighLightStatus == isShow)
                {
                    return;
                }
            }

            // The token is hidden first and shown again only when a place matches, so an unknown
            // winNum leaves it hidden.
            CommonUtility.SetActiveStatus(token, false);

            for (int i = 0; i < _betData.Count; i++)
            {
                if (winNum == _betData[i].betNumber)
                {
                    _betData[i].ToggleNumberHightLightEffect(isShow);
                    if (isShow)
                    {
                        if (token != null)
                        {
                            token.transform.position = _betData[i].numberObj.transform.position;
                            token.SetActive(true);
                        }
                    }
                }
                else
                {
                    _betData[i].ToggleNumberHightLightEffect(false);
                }
            }

            _winningNumberHighLightStatus = isShow;
        }

        /// <summary>
        /// Redraws a bet list from history. It clears spawned chips and chips on buttons, lets each
        /// matching place draw its own, and sets the total. The balance changes only when
        /// m_userBalance is 0 or more. If deduction is asked, the total is then taken off, so a
        /// balance of 1000 with a total of 200 shows 800.
        /// </summary>
        public void ShowLastBet(List<BetHistory> m_betHistory, double m_lastMatchTotalBet,
            bool isDeductLocalBalance, double m_userBalance = -1)
        {
            CommonUtility.DeleteAllChild(_bettingPlaceData.chipsSpawnParent);
            _positionChangeData.RemoveChipsFromButtons();
            for (int i = 0; i < m_betHistory.Count; i++)
            {
                BetData betData = _betData.Where(x => x.betNumber == m_betHistory[i].betPosition).FirstOrDefault();

                if (betData != null)
                {
                    betData.ShowLastBet(m_betHistory[i], _bettingPlaceData);
                }
            }

            _balanceUI.totalBet = m_lastMatchTotalBet;
            _balanceUI.ShowLastMatchTotalBet(m_lastMatchTotalBet);


            if (m_userBalance >= 0)
            {
                _balanceUI.availableBalance = m_userBalance;
                // With bool operands, & evaluates both sides and gives the same result as &&.
                if (m_lastMatchTotalBet > 0 & isDeductLocalBalance)
                {
                    _balanceUI.availableBalance -= m_lastMatchTotalBet;
                }

                _balanceUI.UpdateAllText();
            }

            UpdateButtons();
        }

        public void UpdateTableText(string str)
        {
            if (tableText != null)
            {
                tableText.text = str;
            }
        }

        /// <summary>
        /// The text depends on the scene. TakeBet changes the text only in AmericanRoulette, and
        /// unlisted types blank it.
        /// </summary>
        public void UpdateTableText(TableTextType textType)
        {
            if (tableText != null)
            {
                switch (textType)
                {
                    case TableTextType.MinBet:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            if (GetBalanceUI().totalBet > 0)
                            {
                                tableText.text = "You Can Either Make Bet Or Press BETOK Button";
                            }
                            else
                            {
                                tableText.text = "Please Bet to Start Game . Minimum Bet = 1";
                            }
                        }
                        else if (_currentScene == Scenes.FunTarget)
                        {
                            tableText.text = "Your Minimum Bet Is 1";
                        }
                        else
                        {
                            tableText.text = "Minimum Bet is 1";
                        }

                        break;

                    case TableTextType.ForAmusement:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "For Amusement Only . No Cash Value";
                        }
                        else
                        {
                            tableText.text = "For Amusement Only";
                        }

                        break;

                    case TableTextType.BetSubmited:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "Your Bet has been Accepted";
                        }
                        else
                        {
                            tableText.text = "Bet Submited";
                        }

                        break;

                    case TableTextType.Won:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "Congratulations!!! you win.";
                        }
                        else
                        {
                            tableText.text = "Congratulations!!! you won.";
                        }

                        break;

                    case TableTextType.BetTimeOver:
                        if (_currentScene == Scenes.FunTarget)
                        {
                            tableText.text = "";
                        }
                        else
                        {
                            tableText.text = "No More Bet";
                        }

                        break;

                    case TableTextType.TakeBet:
                        if (_currentScene == Scenes.AmericanRoulette)
                        {
                            tableText.text = "You Can Either Make Bet Or Press BETOK Button";
                        }

                        break;

                    default:
                        tableText.text = "";
                        break;
                }
            }
        }
    }
}
