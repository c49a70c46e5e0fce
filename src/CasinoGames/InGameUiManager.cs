/*
 * Drives the in-game overlay UI. At start it hides each listed screen object, picks an
 * orthographic or perspective main camera by scene, and rescales the root UI object to the device
 * aspect ratio. It also starts the clock displays. Other code reaches it through the static
 * instance to toggle screens by enum, show one- or two-button messages, flash strip messages and
 * play win and warning pop-ups. Timed displays run as coroutines; the strip message and the win
 * animation keep a handle so a new call stops the previous one, while warning pop-ups start
 * independently of each other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    public class InGameUiManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so other components can use it from their Start onward; an instance
        /// that awakes later replaces it.
        /// </summary>
        public static InGameUiManager instance;


        [SerializeField]
        private Canvas _canvas;
        [SerializeField]
        private GameObject _rootObject;
        [SerializeField]
        private List<Screens> screens;
        [SerializeField]
        private Text userName, dateTimeText;
        [SerializeField]
        private WinningPopUP _winningPopUP;
        [SerializeField]
        private WarningPopUP _warningPopUP;
        [SerializeField]
        private string userNamePrefix;
        [SerializeField]
        private ManualModeUI _manualMode;
        public GameObject zoomDeactivateEffect;
        [SerializeField]
        private GameObject messageStripObj;
        [SerializeField]
        private Text stripText;
        public Sprite[] andarBaharCardNumber;
        public Text _pingPongDateTimeText;

        /// <summary>
        /// Handle of the running strip-message coroutine, kept so ShowStripMessage can stop it
        /// before starting a new one.
        /// </summary>
        Coroutine stripMessageRoutine;
        /// <summary>
        /// Kept as the enumerator rather than a Coroutine; the same object is passed to both
        /// StartCoroutine and StopCoroutine.
        /// </summary>
        IEnumerator winAnimationRoutine;

        void Awake()
        {
            instance = this;
        }
        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].screenObject != null)
                    screens[i].screenObject.SetActive(false);
            }

            // Only these three scenes use an orthographic camera with a plain X stretch; every
            // other scene gets a perspective camera that is also set as the canvas's world camera.
            if (GameManager.instance.GetCurrentScene() == Scenes.RouletteTimer || GameManager.instance.GetCurrentScene() == Scenes.FunCasino || GameManager.instance.GetCurrentScene() == Scenes.GoldenJackpot)
            {
				Camera.main.orthographic = true;
				AdjustCanvasForOrthoCanvas();
            }
            else
            {
                Camera.main.orthographic = false;
                AdjustCanvasForPerspectiveCamera();
            }

            if (userName != null)
            {
                userName.text = userNamePrefix + PlayerDataManager.GetPlayerData().userName;
            }
            // Both pop-ups start hidden, so they appear only through ShowWinningPopUpAnimation or
            // ShowWarningPopUP.
            _winningPopUP.ToggleScreen(false);
            _warningPopUP.ToggleScreen(false);


            // In manual-mode rooms the spin button submits the bet through OnClickOnSpin.
            if (GameManager.instance.GetCurrentRoomData().isManualMode)
            {
                _manualMode.Init(OnClickOnSpin);
            }

            if (dateTimeText != null)
                StartCoroutine(WaitAndShowDateTime());

            if (messageStripObj != null)
                messageStripObj.SetActive(false);

			// Starts after 0.1 s and repeats every second; InvokeRepeating finds the method by its
			// string name, so renaming UpdatePingPongDateTime silently stops the updates.
			if(_pingPongDateTimeText != null)
				InvokeRepeating("UpdatePingPongDateTime", 0.1f, 1f);  
        }

		private void UpdatePingPongDateTime()
		{
            if(_pingPongDateTimeText!=null)
                _pingPongDateTimeText.text = DateTime.Now.ToString("dd-MM-yyyy - hh:mm:ss tt");
		}

		public Sprite[] GetCardNumber()
        {
            return andarBaharCardNumber;
        }

        /// <summary>
        /// Runs until the component is disabled or destroyed, refreshing once a second in 12-hour
        /// format with an AM/PM designator.
        /// </summary>
        IEnumerator WaitAndShowDateTime()
        {
            while (true)
            {
                dateTimeText.text = DateTime.Now.ToString("dd/MM/yy hh:mm:ss tt");
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Starting a new message interrupts the one still on screen, so an older timer cannot hide
        /// the strip while the new text is showing.
        /// </summary>
        public void ShowStripMessage(string message)
        {
            if (stripMessageRoutine != null)
            {
                StopCoroutine(stripMessageRoutine);
                // A stopped Andar Bahar routine leaves its special child shown.
                if (BetHandller.instance.GetCurrentScenes() == Scenes.AndarBahar)
                {
                    messageStripObj.transform.Find("nomorebets").gameObject.SetActive(false);
                }
            }
            stripMessageRoutine = StartCoroutine(WaitAndShowStripMessage(message));
        }

        /// <summary>
        /// Andar Bahar's "No more bets" uses a dedicated child object for 1.5 s; every other
        /// message goes into the shared strip text for 1 s.
        /// </summary>
        IEnumerator WaitAndShowStripMessage(string message)
        {
            if (BetHandller.instance.GetCurrentScenes() == Scenes.AndarBahar && message == "No more bets")
            {
                messageStripObj.SetActive(true);
                GameObject nomore = messageStripObj.transform.Find("nomorebets").gameObject;
                GameObject nobalance = messageStripObj.transform.Find("nobalance").gameObject;
                if (message == "No more bets")
                {
                    nomore.SetActive(true);
                }
                // Both children are hidden afterwards, so neither is left showing when the strip
                // is reused.
                yield return new WaitForSeconds(1.5f);
                nomore.SetActive(false);
                nobalance.SetActive(false);
                messageStripObj.SetActive(false);
            }
            else if (messageStripObj != null)
            {
                messageStripObj.SetActive(true);
                stripText.text = message;
                yield return new WaitForSeconds(1f);
                messageStripObj.SetActive(false);
            }
        }

        public ManualModeUI GetManualModeUI()
        {
            return _manualMode;
        }

        void OnClickOnSpin()
        {
            BetHandller.instance.SubmitBet(false, false);
        }

        /// <summary>
        /// Stretches the root only along X, by 0.5695 per unit of aspect ratio above the reference.
        /// For example, a 2.0 screen gives 1 + (2.0 − 1.7786459) × 0.5695 ≈ 1.126, and a narrower
        /// screen drops X below 1.
        /// </summary>
        void AdjustCanvasForOrthoCanvas()
        {
            float referenceRatio = 1.7786459f;
            float deviceRatio = (float)Screen.width / Screen.height;
            float ratioToApply = deviceRatio - referenceRatio;
            Vector3 rootScale = Vector3.one;
            rootScale.x += ratioToApply * 0.5695f;
            _rootObject.transform.localScale = rootScale;
        }

        /// <summary>
        /// Starts from the canvas's own scale and rescales X in proportion to the screen ratio. The
        /// result goes onto the root object, with Y and Z taken from the canvas. For example,
        /// canvas X 0.01 on a 2.0 screen gives 0.01 / 1.7786459 × 2.0 ≈ 0.01124.
        /// </summary>
        void AdjustCanvasForPerspectiveCamera()
        {
            _canvas.worldCamera = Camera.main;
            Vector3 localScale = _canvas.transform.localScale;
            const float referenceRatio = 1.7786459f;
            float screenRatio = (float)Screen.width / Screen.height;
            float ratioScaler = (localScale.x / referenceRatio);
            localScale.x = ratioScaler * screenRatio;
            _rootObject.transform.localScale = localScale;
        }

        /// <summary>
        /// Dispatches on a string event name, and names without a case do nothing. Info and rules
        /// open only while the betting window is open.
        /// </summary>
        public void HandleClickEvent(string eventName)
        {
            switch (eventName)
            {
                case "info":
                    {
                        if (InGameManager.instance.GetFlags().IsTimeAvailableToBet)
                            ToggleScreen(InGameScreens.InfoScreen, true);
                        break;
                    }
                case "rules":
                    {
                        if (InGameManager.instance.GetFlags().IsTimeAvailableToBet)
                            ToggleScreen(InGameScreens.Rules, true);
                        break;
                    }
                case "playHistory":
                    {
                        // History stays closed while the wheel is animating, even in manual mode.
                        if (FunTargetTimerWheelController.instance.IsWheelAnimationRunning())
                            break;

                        // Manual-mode roulette timer rooms may open history outside the betting
                        // window.
                        if (InGameManager.instance.GetFlags().IsTimeAvailableToBet
                            || GameManager.instance.GetCurrentRoomData().subType == GameTypes.RouletteTimerManualMode)
                            ToggleScreen(InGameScreens.History, true);
                        break;
                    }
                case "close":
                    {
                        InGameManager.instance.LoadMainMenu();
                        break;
                    }
                case "toggleZoom":
                    {
                        Debug.Log("1 Enter in case " + InGameManager.instance.GetFlags().IsTimeAvailableToBet);

                        // The zoom effect flips on each click, but only while betting is allowed.
                        if (InGameManager.instance.GetFlags().IsTimeAvailableToBet)
                        {
                            Debug.Log("2 Enter in case " + InGameManager.instance.GetFlags().IsTimeAvailableToBet);

                            zoomDeactivateEffect.SetActive(!zoomDeactivateEffect.activeInHierarchy);
                        }
                        break;
                    }

            }
        }

        /// <summary>
        /// Shows or hides the first entry with a matching name and stops searching there; null
        /// entries are skipped, and a name with no entry does nothing.
        /// </summary>
        public void ToggleScreen(InGameScreens screenName, bool isShow)
        {
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i] != null && screens[i].screenName == screenName)
                {
                    if (screens[i].screenObject != null)
                        screens[i].screenObject.SetActive(isShow);
                    break;
                }
            }
        }

        /// <summary>
        /// Activates the Message screen and hands the text, optional callback and button label to
        /// its MessageScript. Nothing happens if there is no Message entry or its object is null,
        /// and the object must carry a MessageScript.
        /// </summary>
        public void ShowMessage(string message, Action callBack = null, string okButtonText = "Ok")
        {
            var messageScreen = screens.Where(x => x.screenName == InGameScreens.Message).FirstOrDefault();
            if (messageScreen != null)
            {
                if (messageScreen.screenObject != null)
                {
                    messageScreen.screenObject.SetActive(true);
                    messageScreen.screenObject.GetComponent<MessageScript>().ShowSingleButtonPopUp(message, callBack, okButtonText);
                }
            }
        }

        /// <summary>
        /// Two-button form of the same flow, with a separate callback and label for each button.
        /// </summary>
        public void ShowMessage(string message, Action yesButton, Action noButton, string yesButtonText = "Yes", string noButtonText = "No")
        {
            var messageScreen = screens.Where(x => x.screenName == InGameScreens.Message).FirstOrDefault();
            if (messageScreen != null)
            {
                if (messageScreen.screenObject != null)
                {
                    messageScreen.screenObject.SetActive(true);
                    messageScreen.screenObject.GetComponent<MessageScript>().ShowDualButtonPopUp(message, yesButton, noButton, yesButtonText, noButtonText);
                }
            }
        }

        /// <summary>
        /// Returns true when any listed screen object is active in the hierarchy, and the Message
        /// screen counts too.
        /// </summary>
        public bool IsScreenOverlapping()
        {
            for (int i = 0; i < screens.Count; i++)
            {
                if (screens[i].screenObject != null && screens[i].screenObject.activeInHierarchy)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the pop-up has no parent object to animate. Otherwise a new call
        /// restarts the animation from zero instead of running two at once.
        /// </summary>
        public void ShowWinningPopUpAnimation(int bonus, double winAmount)
        {
            if (_winningPopUP.parentPopUp != null)
            {
                if (winAnimationRoutine != null)
                {
                    StopCoroutine(winAnimationRoutine);
                }
                winAnimationRoutine = WaitAndShowWinPopUpAnim(bonus, winAmount);
                StartCoroutine(winAnimationRoutine);
            }
        }

        /// <summary>
        /// DOKill(true) completes pending tweens, snapping the pop-up to its end scale before it
        /// hides. The hide runs even if no animation was started.
        /// </summary>
        public void StopWinningAnimationRoutine()
        {
            if (winAnimationRoutine != null)
            {
                StopCoroutine(winAnimationRoutine);
                _winningPopUP.parentPopUp.transform.DOKill(true);
            }

            _winningPopUP.ToggleScreen(false);
        }
        IEnumerator WaitAndShowWinPopUpAnim(int bonus, double winAmount)
        {
            _winningPopUP.ToggleScreen(true);
            Text winText = _winningPopUP.UpdatePopUp(bonus, winAmount);
            // Completes any earlier scale tween before the reset to zero, so the new 0.3 s grow-in
            // always starts from nothing.
            _winningPopUP.parentPopUp.transform.DOKill(true);
            _winningPopUP.parentPopUp.transform.localScale = Vector3.zero;
            _winningPopUP.parentPopUp.transform.DOScale(1f, 0.3f); //to bring winning screen in view
            yield return new WaitForSeconds(0.3f);
            // The loop makes 21 updates (i = 0 to 20), 0.05 s apart, counting from 0 to the full
            // amount in about 1.05 s. For example, 50 shows "25.00" at i = 10. The whole pop-up
            // lasts about 0.3 + 1.05 + 3 ≈ 4.35 s.
            int countUpSteps = 20;
            for (int i = 0; i <= countUpSteps; i++) //to display increasing win amount
            {
                winText.text = (winAmount * ((float)i / countUpSteps)).ToString("0.00");
                yield return new WaitForSeconds(0.05f);
            }
            yield return new WaitForSeconds(3f);
            StopWinningAnimationRoutine();
        }

        /// <summary>
        /// Each call starts its own 2 s routine without stopping an earlier one, and the empty
        /// message selects the text-type branch.
        /// </summary>
        public void ShowWarningPopUP(TableTextType textType)
        {
            if (_warningPopUP.popUP != null)
            {
                StartCoroutine(WaitAndShowWarningPopUP("", textType));
            }
        }

        IEnumerator WaitAndShowWarningPopUP(string msg, TableTextType textType)
        {
            _warningPopUP.ToggleScreen(true);
            // A non-empty string takes precedence over the text type.
            if (!string.IsNullOrEmpty(msg))
            {
                _warningPopUP.ShowPopUP(msg);
            }
            else
            {
                _warningPopUP.ShowPopUP(textType);
            }
            yield return new WaitForSeconds(2f);
            _warningPopUP.ToggleScreen(false);
        }
    }
}
