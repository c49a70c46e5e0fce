using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The table's history: the last result numbers from the server in a row of texts (newest
    /// first), and the player's own rounds of this visit in a panel.
    /// </summary>
    public class HistoryUiManager : MonoBehaviour
    {
        public static HistoryUiManager instance;

        [SerializeField]
        private List<Text> _historyTexts = new List<Text>();
        [SerializeField]
        private ScrollRect _historyScrollRect;
        [SerializeField]
        private Transform _localHistoryParent;
        [SerializeField]
        private Text _localHistoryRowPrefab;

        private List<HistoryData> _historyData = new List<HistoryData>();
        private IEnumerator _showHistoryRoutine;

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Asks the server for the last results of this room (in manual mode, the player's own
        /// spins). A fetch made for a result is shown only once the wheel or the race has stopped,
        /// so the row does not give the number away.
        /// </summary>
        public void FetchHistory(bool isResult = false)
        {
            RoomData roomData = GameManager.instance.GetCurrentRoomData();
            if (roomData.isManualMode)
            {
                // Until the server sends a limit, ask for as many as the row shows.
                int limit = InGameManager.instance.manualHistoryLimit > 0 ? InGameManager.instance.manualHistoryLimit : _historyTexts.Count;
                var data = new { roomId = roomData.roulleteRoomId, limit = limit };
                WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GameHistoryManualRoulette,
                    JsonUtility.ParseIntoString(data), (ResponseData responseData) => OnHistoryFound(responseData, isResult)));
            }
            else
            {
                var data = new { roomId = roomData.roulleteRoomId };
                WebServices.instance.SendWebRequest(RequestParameters.PostRequest(WebRequestKey.GetNumberHistory,
                    JsonUtility.ParseIntoString(data), (ResponseData responseData) => OnHistoryFound(responseData, isResult)));
            }
        }

        private void OnHistoryFound(ResponseData responseData, bool isResult)
        {
            // The answer may come after the table was left.
            if (this == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(responseData.errorMessage) || string.IsNullOrEmpty(responseData.response))
            {
                Debug.LogError("History not found : " + responseData.errorMessage);
                return;
            }

            JsonData data = JsonUtility.ParseIntoJsonObject(responseData.response);
            if (!JsonUtility.IsSuccess(data))
            {
                Debug.LogError("History not found : " + JsonUtility.GetMessage(data));
                return;
            }

            List<HistoryData> historyData = new List<HistoryData>();
            JsonData list = JsonUtility.ExtractData(data);
            for (int i = 0; i < list.Count; i++)
            {
                historyData.Add(new HistoryData(list[i]["number"].ToString(), list[i]["bonus"].ToString()));
            }

            if (_showHistoryRoutine != null)
            {
                StopCoroutine(_showHistoryRoutine);
            }
            _showHistoryRoutine = WaitAndShowHistory(historyData, isResult);
            StartCoroutine(_showHistoryRoutine);
        }

        IEnumerator WaitAndShowHistory(List<HistoryData> historyData, bool isResult)
        {
            if (isResult)
            {
                if (FunTargetTimerWheelController.instance != null)
                {
                    yield return new WaitUntil(() => !FunTargetTimerWheelController.instance.IsWheelAnimationRunning());
                }
                foreach (ResultAnimation resultAnimation in new ResultAnimation[] { BullRaceAnimationManager.instance,
                    CarRaceAnimationController.instance, PingPongResultUiManager.instance })
                {
                    if (resultAnimation != null)
                    {
                        yield return new WaitUntil(() => !resultAnimation.IsAnimationRunning());
                    }
                }
            }
            _historyData = historyData;
            ShowHistory();
            _showHistoryRoutine = null;
        }

        private void ShowHistory()
        {
            Scenes scene = GameManager.instance.GetCurrentScene();
            for (int i = 0; i < _historyTexts.Count; i++)
            {
                if (i < _historyData.Count)
                {
                    _historyTexts[i].text = CommonUtility.ConvertWheelNumberIntoLocalValue(_historyData[i].number, scene);
                    if (CommonUtility.IsRouletteScene(scene))
                    {
                        _historyTexts[i].color = CommonUtility.GetTextProperties(_historyData[i].number).color;
                    }
                }
                else
                {
                    _historyTexts[i].text = "";
                }
            }
            SetHistoryScrollRectNormalizedPosition();

            // The wheel rests on the latest result, which also fills its last-win text.
            if (_historyData.Count > 0 && FunTargetTimerWheelController.instance != null)
            {
                FunTargetTimerWheelController.instance.RotateWheelAt(_historyData[0].number, _historyData[0].bonus);
            }
        }

        /// <summary>
        /// Adds a finished round of the player to the top of the history panel.
        /// </summary>
        public void AddLocalHistoryData(LocalBetHistoryData localBetHistoryData)
        {
            Text row = Instantiate(_localHistoryRowPrefab, _localHistoryParent);
            row.gameObject.SetActive(true);
            row.transform.SetSiblingIndex(0);
            row.text = CommonUtility.ConvertWheelNumberIntoLocalValue(localBetHistoryData.number, GameManager.instance.GetCurrentScene())
                + "  Bet " + BetUtility.ShowBalanceFormat(localBetHistoryData.totalBet)
                + "  Win " + BetUtility.ShowBalanceFormat(localBetHistoryData.winAmount);
        }

        /// <summary>
        /// Scrolls the history row back to its start, where the newest result is.
        /// </summary>
        public void SetHistoryScrollRectNormalizedPosition()
        {
            if (_historyScrollRect != null)
            {
                _historyScrollRect.horizontalNormalizedPosition = 0;
                _historyScrollRect.verticalNormalizedPosition = 1;
            }
        }
    }

    /// <summary>
    /// One result of the history: the number and its bonus multiplier.
    /// </summary>
    public class HistoryData
    {
        public string number;
        public string bonus;

        public HistoryData(string number, string bonus)
        {
            this.number = number;
            this.bonus = bonus;
        }
    }

    /// <summary>
    /// One round of the player: id is the user id joined with the hand id.
    /// </summary>
    public class LocalBetHistoryData
    {
        public string id;
        public double totalBet;
        public double winAmount;
        public string number;

        public LocalBetHistoryData(string id, double totalBet, double winAmount, string number)
        {
            this.id = id;
            this.totalBet = totalBet;
            this.winAmount = winAmount;
            this.number = number;
        }
    }
}
