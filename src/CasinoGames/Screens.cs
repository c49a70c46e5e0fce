/*
 * Pairs an InGameScreens value with the panel GameObject it stands for; the enum lists the panels
 * such entries can name.
 */
using System;
using UnityEngine;

namespace CasinoGames
{
    /// <summary>
    /// One in-game panel of InGameUiManager.screens.
    /// </summary>
    [Serializable]
    public class Screens
    {
        public InGameScreens screenName;
        public GameObject screenObject;
    }

    public enum InGameScreens
    {
        Connecting,
        Loading,
        InfoScreen,
        Rules,
        History,
        Message
    }
}
