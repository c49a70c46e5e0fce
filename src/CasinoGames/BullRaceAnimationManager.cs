using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// Bull race result: the race runs for a while, then the winning bull's number shows and the
    /// table is called back.
    /// </summary>
    public class BullRaceAnimationManager : MonoBehaviour
    {
        public static BullRaceAnimationManager instance;

        [SerializeField]
        private GameObject _raceObject;
        [SerializeField]
        private Text _resultText;
        [SerializeField]
        private float _raceTime = 2f;

        private IEnumerator _raceRoutine;

        private void Awake()
        {
            instance = this;
        }

        public void ShowAnimation(ResultData resultData, Action<ResultData> callBack)
        {
            if (_raceRoutine != null)
            {
                StopCoroutine(_raceRoutine);
            }
            _raceRoutine = WaitAndShowResult(resultData, callBack);
            StartCoroutine(_raceRoutine);
        }

        IEnumerator WaitAndShowResult(ResultData resultData, Action<ResultData> callBack)
        {
            _resultText.text = "";
            CommonUtility.SetActiveStatus(_raceObject, true);
            yield return new WaitForSeconds(_raceTime);
            CommonUtility.SetActiveStatus(_raceObject, false);
            _resultText.text = resultData.number;
            _raceRoutine = null;
            callBack?.Invoke(resultData);
        }
    }
}
