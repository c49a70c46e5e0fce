/*
 * Extension and static helpers for the Ludo UI: they load avatar sprites from Resources, format
 * amounts, times and table labels as display strings, clear child objects, change UI alpha, open
 * URLs and compare the running app version with a target. The class has no fields, so each method
 * works only on its arguments and on Unity's static APIs. GetTableIdText uses MakeString for its
 * amount. IsAppUpToDate uses IsValidVersion to reject inputs before it parses their segments with
 * long.Parse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using CasinoGames;
namespace Ludo
{
    public static class UtilityScript
    {

        /// <summary>
        /// Names that are null, empty or not starting with a digit fall back to user_icon/1, so "4"
        /// loads user_icon/4 while "abc" loads the default. A digit-led name with no matching asset
        /// gets null from Resources.Load.
        /// </summary>
        public static Sprite LoadLocalSprite(this string m_spriteName)
        {
            if (!string.IsNullOrEmpty(m_spriteName) && char.IsDigit(m_spriteName[0]))
                return Resources.Load<Sprite>("user_icon/" + m_spriteName);
            else
                return Resources.Load<Sprite>("user_icon/1");
        }

        /// <summary>
        /// Computer games return early with only "Vs Computer". Other modes join a mode prefix, a
        /// speed word, the ids and the amount: a friends match in quick mode with tableId 12,
        /// roomId 3 and win amount 50 gives "Private Table Fast 12-3  Win Amount : 50". A mode that
        /// matches none of the three branches starts with an empty prefix.
        /// </summary>
        public static string GetTableIdText(MatchDetails m_matchDetails)
        {
            string m_tableIdText = "";
            if (m_matchDetails.gameMode == GameMode.PlAY_WITH_COMPUTER)
            {
                m_tableIdText = "Vs Computer";
                return m_tableIdText;
            }
            else if (m_matchDetails.gameMode == GameMode.PlAY_WITH_FRIENDS)
            {
                m_tableIdText = "Private Table ";
            }
            else if (m_matchDetails.gameMode == GameMode.TOURNAMENT)
            {
                m_tableIdText = "Tournament ";
            }
            if (m_matchDetails.isQuickMode)
            {
                m_tableIdText += "Fast ";
            }
            else
            {
                m_tableIdText += "Online ";
            }
            m_tableIdText = m_tableIdText + m_matchDetails.tableId + "-" + m_matchDetails.roomId + "  Win Amount : " + m_matchDetails.winnigAmount.MakeString();
            return m_tableIdText;
        }
        /// <summary>
        /// Object.Destroy defers removal to the end of the frame, so childCount stays the same
        /// during the loop and each index from offset upward is visited. A null transform is
        /// ignored.
        /// </summary>
        public static void DestroyAllChild(this Transform tr, int offset = 0)
        {
            if (tr != null)
            {
                for (int i = offset; i < tr.childCount; i++)
                {
                    UnityEngine.Object.Destroy(tr.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// The cast to long drops the fraction, so 1234567.89 gives "1,234,567". Digits are walked
        /// right to left, with a comma after every third digit unless it would be first or next to
        /// a leading minus sign. The pieces are then joined in reverse.
        /// </summary>
        public static String AddComma(this double m_amount, int minLength = -1)
        {
            String digits = ((long)m_amount).ToString();
            List<String> parts = new List<String>();
            int counter = 0;
            int numOfComma = 0;
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                parts.Add(digits[i].ToString());
                counter++;
                if (counter >= 3 && i > 0 && digits[i - 1] != '-')
                {
                    counter = 0;
                    parts.Add(",");
                    numOfComma++;
                }
            }
            string amountText = "";
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                amountText += parts[i];
            }
            // minLength counts digits only, so commas are subtracted before comparing, and the
            // default -1 never pads. Example: 12345 with minLength 7 is "12,345" with 5 digits, so
            // two zeros are added, giving "0012,345".
            if ((amountText.Length - numOfComma) < minLength)
            {
                int zeroCount = minLength - (amountText.Length - numOfComma);
                String zeroPadding = "";
                for (int i = 0; i < zeroCount; i++)
                {
                    zeroPadding += "0";
                }
                amountText = zeroPadding + amountText;
            }
            return amountText;
        }
        public static String AddComma(this float m_amount, int minLength = -1)
        {
            return AddComma((double)m_amount, minLength);
        }

        /// <summary>
        /// Whole values print with no decimals and others with two, so 25.0 gives "25" and 25.456
        /// gives "25.46". string.Format uses the current culture's decimal separator.
        /// </summary>
        public static string MakeString(this double m_amount)
        {
            return string.Format(m_amount % 1 == 0 ? "{0:0}" : "{0:0.00}", m_amount);
        }
        public static string MakeString(this float m_amount)
        {
            return string.Format(m_amount % 1 == 0 ? "{0:0}" : "{0:0.00}", m_amount);
        }

        /// <summary>
        /// Color is a struct, so the copy is changed and then assigned back for the new alpha to
        /// take effect.
        /// </summary>
        public static void SetAlpha(this Graphic graphics, float alpha)
        {
            Color newColor = graphics.color;
            newColor.a = alpha;
            graphics.color = newColor;
        }


        /// <summary>
        /// Wraps the text in a Unity rich-text color tag. colorCode is inserted as given, such as
        /// "#ff0000" or "red".
        /// </summary>
        public static string ApplyColor(this string st, string colorCode)
        {
            return $"<color={colorCode}>" + st + "</color>";
        }

        /// <summary>
        /// Any value of 1 or more counts as enabled, so 0 and negative values are off.
        /// </summary>
        public static bool IsEnabled(this int intValue)
        {
            return intValue >= 1;
        }

        /// <summary>
        /// On WebGL the URL goes to the page's window.open through ExternalEval, so backslashes and
        /// double quotes are escaped and line breaks removed to keep it inside one JavaScript
        /// string literal; null becomes an empty string there. Other platforms pass the URL as
        /// given to Application.OpenURL.
        /// </summary>
        public static void OpenURL(this string url)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                string safeUrl = (url ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "");
                Application.ExternalEval("window.open(\"" + safeUrl + "\")");
            }
            else
            {
                Application.OpenURL(url);
            }
        }


        /// <summary>
        /// After spaces are removed, only strings made wholly of digits and dots pass, such as
        /// "1.2.3".
        /// </summary>
        public static bool IsValidVersion(this string str)
        {
            str = str.Replace(" ", "");
            if (string.IsNullOrEmpty(str))
                return false;
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (!char.IsDigit(c) && c != '.')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Compares Application.version with targetVersion segment by segment and returns false
        /// only when the target is newer. If either string fails IsValidVersion, the app counts as
        /// up to date. Segments are compared as numbers, so 1.10 is newer than 1.9. The first
        /// unequal segment decides: 2.0 against 1.9.9 returns true at the first segment.
        /// </summary>
        public static bool IsAppUpToDate(string targetVersion)
        {
            string myVersion = Application.version.Replace(" ", "");
            targetVersion = targetVersion.Replace(" ", "");
            if (!myVersion.IsValidVersion())
                return true;
            if (!targetVersion.IsValidVersion())
                return true;
            string[] splittedValue = myVersion.Split('.');
            string[] targetSplittedValue = targetVersion.Split('.');
            int lastComparedIndex = 0;
            // Only segments present in both versions are compared here. If the app version has
            // more segments and all shared ones are equal, the result is true: 1.2.5 against 1.2
            // is up to date.
            for (int i = 0; i < splittedValue.Length; i++)
            {
                lastComparedIndex = i;
                if (i < targetSplittedValue.Length)
                {
                    if (long.Parse(splittedValue[i]) > long.Parse(targetSplittedValue[i]))
                        return true;
                    else if (long.Parse(splittedValue[i]) < long.Parse(targetSplittedValue[i]))
                        return false;
                }
            }
            // The scan starts after lastComparedIndex, at the first segment only the target has.
            // These extra segments only matter when non-zero: app 1.2 against 1.2.0 is up to date,
            // against 1.2.1 it is not.
            if (targetSplittedValue.Length > splittedValue.Length)
            {
                lastComparedIndex += 1;
                for (int u = lastComparedIndex; u < targetSplittedValue.Length; u++)
                {
                    if (long.Parse(targetSplittedValue[u]) > 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Produces "[N Day(s) ]HH:MM:SS", padding hours, minutes and seconds to two digits. For
        /// example, 1 day 2 h 5 min 9 s gives "1 Day 02:05:09" and 3 min gives "00:03:00".
        /// Milliseconds are ignored. A negative span has no positive components, so it prints
        /// "00:00:00".
        /// </summary>
        public static string ConvertToStringTime(this TimeSpan m_TimeSpan)
        {
            string m_timeString = "";
            if (m_TimeSpan.Days >= 1)
            {
                m_timeString += m_TimeSpan.Days.ToString();
                if (m_TimeSpan.Days > 1)
                {
                    m_timeString += " Days";
                }
                else
                {
                    m_timeString += " Day";
                }
            }
            if (m_TimeSpan.Days > 0)
            {
                m_timeString += " ";
            }
            if (m_TimeSpan.Hours > 0)
            {
                if (m_TimeSpan.Hours >= 10)
                {
                    m_timeString = m_timeString + m_TimeSpan.Hours.ToString() + ":";
                }
                else
                {
                    m_timeString = m_timeString + "0" + m_TimeSpan.Hours.ToString() + ":";
                }
            }
            else
            {
                m_timeString += "00:";
            }
            if (m_TimeSpan.Minutes > 0)
            {
                if (m_TimeSpan.Minutes >= 10)
                {
                    m_timeString = m_timeString + m_TimeSpan.Minutes.ToString() + ":";
                }
                else
                {
                    m_timeString = m_timeString + "0" + m_TimeSpan.Minutes.ToString() + ":";
                }
            }
            else
            {
                m_timeString += "00:";
            }
            if (m_TimeSpan.Seconds > 0)
            {
                if (m_TimeSpan.Seconds >= 10)
                {
                    m_timeString += m_TimeSpan.Seconds.ToString();
                }
                else
                {
                    m_timeString = m_timeString + "0" + m_TimeSpan.Seconds.ToString();
                }
            }
            else
            {
                m_timeString += "00";
            }
            return m_timeString;
        }

        /// <summary>
        /// Puts a space before each capital that does not already follow a space, lowers that
        /// capital and keeps the first character as is, so "PlayWithFriends" gives "Play with
        /// friends". Null or empty input gives "".
        /// </summary>
        public static string AddSpaceInWords(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            string newS = "" + str[0];
            for (int i = 1; i < str.Length; i++)
            {
                if (char.IsUpper(str[i]) && str[i - 1] != ' ')
                {
                    newS += " " + (str[i]).ToString().ToLower();
                }
                else
                {
                    newS += str[i];
                }
            }
            return newS;
        }

        /// <summary>
        /// Keeps only characters that char.IsLetterOrDigit accepts, so "A_b-1 2" gives "Ab12". Null
        /// or empty input returns "".
        /// </summary>
        public static string RemoveSpecialCharacters(this string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            string res = "";
            for (int i = 0; i < str.Length; i++)
            {
                if (char.IsLetterOrDigit(str[i]))
                    res += str[i];
            }
            return res;
        }
    }
}
