/*
 * Pairs a main game category with its Unity button, and swaps the button's click handlers for one
 * callback, so assigning it again never stacks listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
namespace CasinoGames
{
    [Serializable]
    public class MainGameUiData
    {
        public MainGameType gameType;
        public Button interactableButon;
        
        public void AssignClickListner(Action callBack)
        {
            interactableButon.onClick.RemoveAllListeners();
            interactableButon.onClick.AddListener(()=>{
                callBack?.Invoke();
            });
        }
    }
}
