using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// A result shown by an animation instead of the wheel (races, ping pong): the animation runs
    /// for a while, then the winning number shows and the table is called back.
    /// </summary>
    public abstract class ResultAnimation : MonoBehaviour
    {
        [SerializeField]
        private GameObject _animationObject;
        [SerializeField]
        private Text _resultText;
        [SerializeField]
        private float _animationTime = 2f;

        private IEnumerator _resultRoutine;

        /// <summary>
        /// True from the start of the animation until the result is shown.
        /// </summary>
        public bool IsAnimationRunning()
        {
            return _resultRoutine != null;
        }

        protected void PlayResult(ResultData resultData, Action<ResultData> callBack)
        {
            if (_resultRoutine != null)
            {
                StopCoroutine(_resultRoutine);
            }
            _resultRoutine = WaitAndShowResult(resultData, callBack);
            StartCoroutine(_resultRoutine);
        }

        IEnumerator WaitAndShowResult(ResultData resultData, Action<ResultData> callBack)
        {
            _resultText.text = "";
            CommonUtility.SetActiveStatus(_animationObject, true);
            yield return new WaitForSeconds(_animationTime);
            CommonUtility.SetActiveStatus(_animationObject, false);
            _resultText.text = resultData.number;
            _resultRoutine = null;
            callBack?.Invoke(resultData);
        }
    }
}
