using System;
using System.Collections.Generic;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// Two jobs of the table layout. In GoldenJackpot the betting board moves aside while the wheel
    /// spins and comes back after. In tables whose chips sit on the bet buttons themselves
    /// (Spin2WinProTimer, AndarBahar) those chips are removed here, since they are not under the
    /// chips spawn parent.
    /// </summary>
    [Serializable]
    public class PositionChangeData
    {
        // Optional: the object moved during the spin, and its local position then.
        public Transform movingObject;
        public Vector3 targetPosition;
        // Optional: the layout whose bet buttons may hold chips.
        public Transform buttonsParent;

        private Vector3 _initialPosition;
        // Each bet button's own children, recorded before any chip was placed; anything else
        // under a button is a chip.
        private Dictionary<Transform, List<Transform>> _buttonChildren = new Dictionary<Transform, List<Transform>>();

        public void Init()
        {
            if (movingObject != null)
            {
                _initialPosition = movingObject.localPosition;
            }

            _buttonChildren.Clear();
            if (buttonsParent != null)
            {
                BetButtonScript[] buttons = buttonsParent.gameObject.GetComponentsInChildren<BetButtonScript>(true);
                for (int i = 0; i < buttons.Length; i++)
                {
                    Transform button = buttons[i].transform;
                    List<Transform> children = new List<Transform>();
                    for (int j = 0; j < button.childCount; j++)
                    {
                        children.Add(button.GetChild(j));
                    }

                    _buttonChildren[button] = children;
                }
            }
        }

        public void RemoveChipsFromButtons()
        {
            foreach (KeyValuePair<Transform, List<Transform>> button in _buttonChildren)
            {
                for (int i = 0; i < button.Key.childCount; i++)
                {
                    Transform child = button.Key.GetChild(i);
                    if (!button.Value.Contains(child))
                    {
                        UnityEngine.Object.Destroy(child.gameObject);
                    }
                }
            }
        }

        public void MoveToInitialPos()
        {
            if (movingObject != null)
            {
                movingObject.localPosition = _initialPosition;
            }
        }

        public void MoveToTargetPos()
        {
            if (movingObject != null)
            {
                movingObject.localPosition = targetPosition;
            }
        }
    }
}
