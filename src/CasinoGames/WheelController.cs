/*
 * Spins a number wheel to a result supplied by the caller, or snaps it straight to a number
 * without animation. A spin runs as one stored coroutine. It resets the wheel to its captured
 * start rotation, tweens it by an angle taken from the result's position in the number list, waits
 * out the tween, shows the number, adds per-scene delays and then passes the result to the
 * caller's callback. An optional second wheel and a small last-win wheel with a ball move
 * alongside it. The spin, the snap and StopWheelRotation all share the isWheelAnimationRunning
 * flag, and RotationProperties.Init must run before any rotation so the resets have a start pose.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
namespace CasinoGames
{
    public class WheelController : MonoBehaviour
    {
        #region Declarations

        [SerializeField]
        public RotationProperties _rotationProperties;

        [SerializeField]
        private LastWinWheelUI _lastWinWheelUI;   

        [SerializeField]
        private Text numberHighLight;

        /// <summary>
        /// Handle to the running spin coroutine, kept so that a new spin or StopWheelRotation can
        /// stop it.
        /// </summary>
        private IEnumerator wheelRotatorRoutine;
        #endregion

        #region Custom Methods

        public void Init()
        {
            _lastWinWheelUI.Init();
            ToggleNumberHighLight(false, "");
        }

        /// <summary>
        /// Shows or hides the parent object of the highlight text; the text is rewritten only when
        /// showing, converted into the current scene's local label.
        /// </summary>
        public void ToggleNumberHighLight(bool isShow, string num = "")
        {
            if (numberHighLight != null)
            {
                numberHighLight.transform.parent.gameObject.SetActive(isShow);
                if (isShow)
                {
                    numberHighLight.text = CommonUtility.ConvertWheelNumberIntoLocalValue(num, GameManager.instance.GetCurrentScene());
                }
            }
        }

        /// <summary>
        /// StartCoroutine on wheelRotatorRoutine happens only here, and any previous spin is
        /// stopped first, so at most one spin coroutine runs at a time.
        /// </summary>
        protected void StartWheelRotation(ResultData resultData, System.Action<ResultData> callBack)
        {
            if (_rotationProperties == null)
            {
                Debug.LogError("Null Reference exception found wheel Properties not found");
                return;
            }

            if (wheelRotatorRoutine != null)
                StopCoroutine(wheelRotatorRoutine);
            wheelRotatorRoutine = WaitAndRotateWheel(resultData, callBack);
            StartCoroutine(wheelRotatorRoutine);
        }

        public virtual void RotateWheelAt(string num, string bonus)
        {
            if (!IsWheelAnimationRunning())
            {
                // The snap runs only while no spin is running: the wheel returns to its start
                // rotation and turns straight to the number's slot angle, with
                // isAvoidExtraRotation true so no full turns are added.
                _rotationProperties.wheel.localRotation = _rotationProperties.initialWheelRotation;
                _rotationProperties.wheel.Rotate(_rotationProperties.rotationAngle * _rotationProperties.GetRotationAmount(num, true));
            

                if (_lastWinWheelUI.wheel != null)
                {
                    // DOKill(true) completes any tween on the last-win wheel at once, so it cannot
                    // keep turning the wheel after the reset below.
                    _lastWinWheelUI.wheel.DOKill(true);
                    _lastWinWheelUI.wheel.localRotation = _lastWinWheelUI.initialWheelRotation;
                    _lastWinWheelUI.ballParent.gameObject.SetActive(true);
                    _lastWinWheelUI.ballParent.localRotation = _lastWinWheelUI.inititalBallParentRotation;
                    // The ball parent turns by the negative of the wheel's slot angle, so the ball
                    // lands on the result slot once the wheel turns forward by that angle.
                    _lastWinWheelUI.ballParent.Rotate(_lastWinWheelUI.rotationAngle * -_rotationProperties.GetRotationAmount(num, true));
                    _lastWinWheelUI.wheel.Rotate(_lastWinWheelUI.rotationAngle * _rotationProperties.GetRotationAmount(num, true));

                    if (_lastWinWheelUI.lastWinText != null)
                    {
                        TextProperties textProperties = CommonUtility.GetTextProperties(num);
                        _lastWinWheelUI.lastWinText.text = CommonUtility.ConvertWheelNumberIntoLocalValue(num, GameManager.instance.GetCurrentScene());
                        _lastWinWheelUI.lastWinText.color = textProperties.color;
                    }
                }
            }
        }
        public bool IsWheelAnimationRunning()
        {
            return isWheelAnimationRunning;
        }

        /// <summary>
        /// Returns whether a spin was running. DOKill(true) jumps the main wheel's tween to its
        /// end, so the wheel still shows the target, but because the coroutine stops, that spin's
        /// callback, highlight and last-win text update never run.
        /// </summary>
        public bool StopWheelRotation()
        {
            SoundManager.instance.StopSound(SoundTypes.wheelRotate);
            // Position handling for golden jackpot
            if (BetHandller.instance.GetCurrentScenes() == Scenes.GoldenJackpot)
            {
                BetHandller.instance.GetPosChangeData().MoveToInitialPos();
            }

            bool wasRunning = isWheelAnimationRunning;

            if (wheelRotatorRoutine != null)
                StopCoroutine(wheelRotatorRoutine);

            _rotationProperties.wheel.DOKill(true);

            isWheelAnimationRunning = false;
            if (_lastWinWheelUI.wheel != null)
            {
                _lastWinWheelUI.wheel.DOKill(true);
            }

            return wasRunning;
        }

        IEnumerator WaitAndRotateWheel(ResultData resultData,System.Action<ResultData> callBack)
        {
            // Position handling for golden jackpot
            if (GameManager.instance.GetCurrentScene() == Scenes.GoldenJackpot)
            {
                BetHandller.instance.GetPosChangeData().MoveToTargetPos();
            }

            isWheelAnimationRunning = true;

            // Completing any earlier tween and resetting to initialWheelRotation keeps the
            // LocalAxisAdd tweens from stacking, so the end pose depends only on the result; for
            // example, numberOfWheelRotaion 5 adds 1800 degrees, which is whole turns.
            _rotationProperties.wheel.DOKill(true);
            _rotationProperties.wheel.localRotation = _rotationProperties.initialWheelRotation;
            if (_rotationProperties.wheel2 != null)
            {
                // The second wheel makes three full turns (-1080 degrees) the opposite way over
                // the same duration, using its own ease.
                _rotationProperties.wheel2.DOLocalRotate(_rotationProperties.rotationAngle * -(360 * 3), _rotationProperties.totalRotationTime, RotateMode.LocalAxisAdd).SetEase(_rotationProperties.wheel2Ease);
            }

            if (_lastWinWheelUI.wheel != null)
            {
                // The last-win wheel turns numberOfRotation full turns linearly over
                // rotationDuration, with its ball hidden while it spins.
                _lastWinWheelUI.wheel.DOLocalRotate(_lastWinWheelUI.rotationAngle * (_lastWinWheelUI.numberOfRotation * 360), _lastWinWheelUI.rotationDuration, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);
                _lastWinWheelUI.ballParent.gameObject.SetActive(false);
            }
            // isAvoidExtraRotation is left false here, so the full extra turns are included in the
            // main wheel's tween.
            _rotationProperties.wheel.DOLocalRotate(_rotationProperties.rotationAngle * _rotationProperties.GetRotationAmount(resultData.number), _rotationProperties.totalRotationTime, RotateMode.LocalAxisAdd).SetEase(_rotationProperties.ease);
            // Waits for the tween's configured length rather than for its completion.
            yield return new WaitForSeconds(_rotationProperties.totalRotationTime);

            ToggleNumberHighLight(true, resultData.number);
            if (_lastWinWheelUI.wheel != null)
            {
                _lastWinWheelUI.wheel.DOKill(true);

                _lastWinWheelUI.wheel.localRotation = _lastWinWheelUI.initialWheelRotation;           
                _lastWinWheelUI.ballParent.gameObject.SetActive(true);
                _lastWinWheelUI.ballParent.localRotation = _lastWinWheelUI.inititalBallParentRotation;
                _lastWinWheelUI.ballParent.Rotate(_lastWinWheelUI.rotationAngle * -_rotationProperties.GetRotationAmount(resultData.number, true));

                // With the ball already counter-rotated onto the result slot, the last-win wheel
                // turns into place over 0.2 seconds.
                _lastWinWheelUI.wheel.DOLocalRotate(_lastWinWheelUI.rotationAngle * _rotationProperties.GetRotationAmount(resultData.number, true), 0.2f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear);

            }

            // For Funtarget wheel bonus animation off 2 sec before game finish
            if (GameManager.instance != null && GameManager.instance.GetCurrentScene() == Scenes.AmericanRoulette)
            {
                if (FunTargetTimerWheelController.instance != null)
                {
                    FunTargetTimerWheelController.instance.ToggleBonusAnimation(false);
                }
                // In the AmericanRoulette scene, the callback waits a further 2 seconds after the
                // bonus animation is switched off.
                yield return new WaitForSeconds(2);
            }

            // Position handling for golden jackpot
            if (GameManager.instance.GetCurrentScene() == Scenes.GoldenJackpot)
            {
                // In the GoldenJackpot scene it waits 2 seconds, then moves back the position that
                // was moved at the start of the spin.
                yield return new WaitForSeconds(2);
                BetHandller.instance.GetPosChangeData().MoveToInitialPos();       
            }

            if (_lastWinWheelUI.lastWinText != null)
            {
                TextProperties textProperties = CommonUtility.GetTextProperties(resultData.number);
                _lastWinWheelUI.lastWinText.text = CommonUtility.ConvertWheelNumberIntoLocalValue(resultData.number, GameManager.instance.GetCurrentScene());
                _lastWinWheelUI.lastWinText.color = textProperties.color;
            }

            // The flag is cleared before the callback, so the callback sees the wheel as idle; the
            // highlight is hidden one frame later.
            isWheelAnimationRunning = false;
            callBack?.Invoke(resultData);
            yield return new WaitForEndOfFrame();
            ToggleNumberHighLight(false);
        }
        #endregion
        #region Inner structures
        [System.Serializable]
        public class RotationProperties
        {
            [Header("Wheel Properties")]
            public Transform wheel;
            [Header("Wheel Properties")]

            public Transform wheel2;
            public float totalRotationTime;
            public float offsetValue;
            public DG.Tweening.Ease ease, wheel2Ease;
            public int numberOfWheelRotaion;
            public bool isPickWheelNumbersFromScript;
            public bool isAddOffset;
            public Vector3 rotationAngle;
            [HideInInspector]
            public Quaternion initialWheelRotation;

            [Header("Numbers")]
            public string[] wheelNumbers;

            /// <summary>
            /// The American list holds 38 entries and the timer list 37, so a slot spans about 9.47
            /// or 9.73 degrees depending on the scene.
            /// </summary>
            public readonly string[] WheelNumbersAmericanRoulette = new string[] { "18", "6", "21", "33", "16", "4", "23", "35", "14", "2", "37", "28", "9", "26", "30", "11", "7", "20", "32", "17", "5", "22", "34", "15", "3", "24", "36", "13", "1", "38", "27", "10", "25", "29", "12", "8", "19", "31" };
            public readonly string[] WheelNumbersRouletteTimer = new string[] { "37", "26", "3", "35", "12", "28", "7", "29", "18", "22", "9", "31", "14", "20", "1", "33", "16", "24", "5", "10", "23", "8", "30", "11", "36", "13", "27", "6", "34", "17", "25", "2", "21", "4", "19", "15", "32" };
            public float GetRotationAmount(string m_winNumber,bool isAvoidExtraRotation=false)
            {
                // A number missing from wheelNumbers leaves the index at 0, giving the first
                // slot's angle; if a number appears twice, its first occurrence is used.
                int indexOfRotationNumber = 0;
                float offset = 0;
                for (int i=0;i<wheelNumbers.Length;i++)
                {
                    if (wheelNumbers[i]==m_winNumber)
                    {
                        indexOfRotationNumber = i;
                        break;
                    }    
                }
                if(isAddOffset)
                {
                    int m_offsetValueDif=0;
                    // The offset grows with the distance from slot 0, counted the shorter way
                    // round: with 38 numbers, index 30 is above 19 and gives 38 - 30 = 8, while
                    // index 10 gives 10.
                    if(indexOfRotationNumber> wheelNumbers.Length/2)
                    {
                        m_offsetValueDif = wheelNumbers.Length - indexOfRotationNumber;
                    }
                    else
                    {
                        m_offsetValueDif = indexOfRotationNumber;
                    }

                    if(m_offsetValueDif>0)
                    {
                        // Length / 2 is integer division. With 37 numbers it is 18, so index 18 or
                        // 19 gives 18 / 18 = 1 and the full offsetValue at the middle slots, while
                        // slot 0 gets no offset.
                        offset = (float)m_offsetValueDif / (wheelNumbers.Length / 2);

                    }
                    offset = offset * offsetValue;
                }
                // Each index adds 360 / Length degrees: with 37 numbers, index 10 gives about
                // 97.30 degrees plus the offset, with numberOfWheelRotaion * 360 added unless
                // isAvoidExtraRotation is set.
                if (isAvoidExtraRotation)
                    return ((360f / wheelNumbers.Length) * indexOfRotationNumber) + offset;
                else
                    return ((360f / wheelNumbers.Length) * indexOfRotationNumber) + (numberOfWheelRotaion * 360) + offset;
            }

            public void Init(Scenes m_sceneName)
            {
                // When isPickWheelNumbersFromScript is off, the wheelNumbers set in the Inspector
                // are kept; otherwise AmericanRoulette takes the 38-entry list and every other
                // scene takes the 37-entry one.
                if (isPickWheelNumbersFromScript)
                {
                    if (m_sceneName == Scenes.AmericanRoulette)
                        wheelNumbers = WheelNumbersAmericanRoulette;
                    else
                        wheelNumbers = WheelNumbersRouletteTimer;
                }
                // Captures the pose that every spin and snap resets to, so this must run before
                // the wheel is first rotated.
                initialWheelRotation = wheel.localRotation;
            }
        }

        /// <summary>
        /// Set true when a spin starts and false when it ends or is stopped; RotateWheelAt does
        /// nothing while it is true.
        /// </summary>
        private bool isWheelAnimationRunning = false;
        #endregion

    }
}
