using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The wheel of every wheel table (roulette, fun target, spin-2-win). It spins to the result
    /// over the wheel overlay; WheelController does the turning and writes the last-win text.
    /// </summary>
    public class FunTargetTimerWheelController : WheelController
    {
        public static FunTargetTimerWheelController instance;

        [SerializeField]
        private GameObject _wheelOverlay;
        [SerializeField]
        private GameObject _bonusAnimation;
        [SerializeField]
        private Text _bonusText;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            _rotationProperties.Init(GameManager.instance.GetCurrentScene());
            Init();
            ToggleWheelOverlay(false);
        }

        /// <summary>
        /// Shows the overlay and the bonus, if any, then spins to the result and calls back when
        /// the wheel stops.
        /// </summary>
        public void RotateWheel(ResultData resultData, Action<ResultData> callBack)
        {
            ToggleWheelOverlay(true);
            if (_bonusText != null)
            {
                _bonusText.text = resultData.bonus + "X";
            }
            ToggleBonusAnimation(resultData.bonus > 1);
            StartWheelRotation(resultData, callBack);
        }

        /// <summary>
        /// The overlay stays up after a spin until the next round hides it, and the bonus with it.
        /// </summary>
        public void ToggleWheelOverlay(bool isShow)
        {
            CommonUtility.SetActiveStatus(_wheelOverlay, isShow);
            if (!isShow)
            {
                ToggleBonusAnimation(false);
            }
        }

        public void ToggleBonusAnimation(bool isShow)
        {
            CommonUtility.SetActiveStatus(_bonusAnimation, isShow);
        }
    }
}
