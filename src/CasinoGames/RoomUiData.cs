using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// One room tile of the lobby. The tile shows only when the admin has the room active and the
    /// player may enter it; the two flags are stored and applied by UpdateRoomStatus.
    /// </summary>
    [Serializable]
    public class RoomUiData
    {
        public GameTypes gameType;
        public MainGameType mainGameType;
        public GameObject parentObject;
        public Button roomButton;

        private bool _isAdminActive;
        private bool _isUserActive;

        public void SetAdminActiveStatus(bool isActive)
        {
            _isAdminActive = isActive;
        }

        public void SetUserActiveStatus(bool isActive)
        {
            _isUserActive = isActive;
        }

        public GameTypes GetGameType()
        {
            return gameType;
        }

        public void AssignClickListner(Action<RoomData> callBack, RoomData roomData)
        {
            roomButton.onClick.RemoveAllListeners();
            roomButton.onClick.AddListener(() =>
            {
                callBack?.Invoke(roomData);
            });
        }

        public void UpdateRoomStatus()
        {
            parentObject.SetActive(_isAdminActive && _isUserActive);
        }
    }
}
