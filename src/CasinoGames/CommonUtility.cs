using System;
using UnityEngine;

namespace CasinoGames
{
    public static class CommonUtility
    {
        private static readonly int[] RED_NUMBERS = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

        public static bool IsRouletteScene(Scenes scene)
        {
            return scene == Scenes.AmericanRoulette || scene == Scenes.RouletteTimer ||
                scene == Scenes.FunCasino || scene == Scenes.GoldenJackpot;
        }

        /// <summary>
        /// The wheels name zero "37" and double zero "38"; the player sees "0" and "00". Other
        /// numbers, and other tables, show as they are.
        /// </summary>
        public static string ConvertWheelNumberIntoLocalValue(string number, Scenes scene)
        {
            if (IsRouletteScene(scene))
            {
                if (number == "37")
                {
                    return "0";
                }
                if (number == "38" && scene == Scenes.AmericanRoulette)
                {
                    return "00";
                }
            }
            return number;
        }

        /// <summary>
        /// Roulette colour of a number: green for 0, 00 (37, 38), red or black otherwise.
        /// </summary>
        public static TextProperties GetTextProperties(string number)
        {
            TextProperties textProperties = new TextProperties();
            if (!int.TryParse(number, out int value) || value <= 0 || value > 36)
            {
                textProperties.color = Color.green;
            }
            else if (Array.IndexOf(RED_NUMBERS, value) >= 0)
            {
                textProperties.color = Color.red;
            }
            else
            {
                textProperties.color = Color.black;
            }
            return textProperties;
        }

        public static void DeleteAllChild(Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static void SetActiveStatus(GameObject obj, bool isActive)
        {
            if (obj != null)
            {
                obj.SetActive(isActive);
            }
        }

        /// <summary>
        /// Finds the direct child with that name and its component; false when either is missing.
        /// </summary>
        public static bool TryGetComponentInChild<T>(Transform parent, string childName, out T component) where T : Component
        {
            component = null;
            if (parent == null)
            {
                return false;
            }
            Transform child = parent.Find(childName);
            if (child != null)
            {
                component = child.GetComponent<T>();
            }
            return component != null;
        }
    }

    /// <summary>
    /// How a wheel number is drawn.
    /// </summary>
    public class TextProperties
    {
        public Color color;
    }
}
