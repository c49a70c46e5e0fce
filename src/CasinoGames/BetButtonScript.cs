using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CasinoGames
{
    /// <summary>
    /// One tappable bet spot of the button tables (fun target, spin 2 win, andar bahar...): a left
    /// click places a bet on its number, a right click removes it.
    /// </summary>
    public class BetButtonScript : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private string _betNumber;
        private Action<string> _onClick;
        private Action<string> _onLongPressOrRightClick;

        public void Init(string betNumber, Action<string> onClick, Action<string> onLongPressOrRightClick)
        {
            _betNumber = betNumber;
            _onClick = onClick;
            _onLongPressOrRightClick = onLongPressOrRightClick;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                _onLongPressOrRightClick?.Invoke(_betNumber);
            }
            else if (eventData.button == PointerEventData.InputButton.Left)
            {
                _onClick?.Invoke(_betNumber);
            }
        }
    }
}
