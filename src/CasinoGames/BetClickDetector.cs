using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CasinoGames
{
    /// <summary>
    /// Sits on the roulette layout (the bet parent BetUtility.InitialiszeRouletteTable reads:
    /// groups, each holding its bet spots). A click anywhere on a spot reaches this handler, which
    /// reports the spot by its name, the betNumber of its BetData. A right click asks for the
    /// spot's bet to be removed.
    /// </summary>
    public class BetClickDetector : MonoBehaviour, IPointerClickHandler
    {
        private Action<string> _onClick;
        private Action<string> _onLongPressOrRightClick;
        private bool _isBettingOn;

        public void Init(Action<string> onClick, Action<string> onLongPressOrRightClick)
        {
            _onClick = onClick;
            _onLongPressOrRightClick = onLongPressOrRightClick;
        }

        public void ToggleBetting(bool isOn)
        {
            _isBettingOn = isOn;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // pointerPress is this handler's own object; the raycast holds what was actually hit.
            GameObject clicked = eventData.pointerCurrentRaycast.gameObject;
            if (!_isBettingOn || clicked == null)
            {
                return;
            }

            Transform spot = GetClickedSpot(clicked.transform);
            if (spot == null)
            {
                return;
            }

            if (eventData.button == PointerEventData.InputButton.Right)
            {
                _onLongPressOrRightClick?.Invoke(spot.name);
            }
            else if (eventData.button == PointerEventData.InputButton.Left)
            {
                _onClick?.Invoke(spot.name);
            }
        }

        /// <summary>
        /// The spot is the clicked object's ancestor (or itself) two levels below this layout;
        /// a click on the layout or on a group itself hits no spot.
        /// </summary>
        private Transform GetClickedSpot(Transform clicked)
        {
            Transform current = clicked;
            while (current != null && current.parent != null)
            {
                if (current.parent.parent == transform)
                {
                    return current;
                }

                current = current.parent;
            }

            return null;
        }
    }
}
