using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Ping pong result: the rally plays for a while, then the winning number shows and the table
    /// is called back.
    /// </summary>
    public class PingPongResultUiManager : MonoBehaviour
    {
        public static PingPongResultUiManager instance;

        [SerializeField]
        private GameObject _rallyObject;
        [SerializeField]
        private Text _resultText;
        [SerializeField]
        private float _rallyTime = 2f;

        private IEnumerator _resultRoutine;

        private void Awake()
        {
            instance = this;
        }

        public void ShowWinAnimation(ResultData resultData, Action<ResultData> callBack)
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
            CommonUtility.SetActiveStatus(_rallyObject, true);
            yield return new WaitForSeconds(_rallyTime);
            CommonUtility.SetActiveStatus(_rallyObject, false);
            _resultText.text = resultData.number;
            _resultRoutine = null;
            callBack?.Invoke(resultData);
        }
    }
}
