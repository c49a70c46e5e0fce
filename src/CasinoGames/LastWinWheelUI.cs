using System;
using UnityEngine;
using UnityEngine.UI;

namespace CasinoGames
{
    /// <summary>
    /// The small wheel that shows the last winning number; WheelController turns it and writes
    /// lastWinText.
    /// </summary>
    [Serializable]
    public class LastWinWheelUI
    {
        public Transform wheel;
        public Transform ballParent;
        public Text lastWinText;
        public Vector3 rotationAngle;
        public int numberOfRotation;
        public float rotationDuration;
        [HideInInspector]
        public Quaternion initialWheelRotation;
        [HideInInspector]
        public Quaternion inititalBallParentRotation;

        /// <summary>
        /// Remembers the rest rotations that every spin starts from.
        /// </summary>
        public void Init()
        {
            if (wheel != null)
            {
                initialWheelRotation = wheel.localRotation;
            }
            if (ballParent != null)
            {
                inititalBallParentRotation = ballParent.localRotation;
            }
        }
    }
}
