/*
 * Form checks for payment, identity, contact and login fields, each returning true when the text
 * meets simple length and character rules. The other helpers compute levels from match counts,
 * shuffle lists, encode text into numbers and back, resize, copy and wrap textures, and build
 * random order ids. Validators read the string's members directly, so callers must pass non-null
 * text. DecodeData restores EncodeData's input only when given the same key. GetOrderId reads the
 * current user id from PlayerDataManager before adding random characters.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;
using CasinoGames;
namespace Ludo
{
    public static class ValidationsScript
    {
        /// <summary>
        /// Passes only text with exactly one '@' and non-empty parts on both sides, such as
        /// "name@bank". Every failure sets the same message for the caller to show, and success
        /// leaves the message empty. Three characters, as in "a@b", is the shortest text that can
        /// pass.
        /// </summary>
        public static bool IsValidUPI(string enteredText, out string errorMessage)
        {
            errorMessage = "";
            if (enteredText.Length < 3)
            {
                errorMessage = "Please enter valid VPA";
                return false;
            }
            if (!enteredText.Contains("@"))
            {
                errorMessage = "Please enter valid VPA";
                return false;
            }

            string[] splittedValue = enteredText.Split('@');
            if (splittedValue.Length != 2)
            {
                errorMessage = "Please enter valid VPA";
                return false;
            }


            if (splittedValue[0] == "")
            {
                errorMessage = "Please enter valid VPA";
                return false;
            }

            if (splittedValue[1] == "")
            {
                errorMessage = "Please enter valid VPA";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Requires exactly 12 characters, all of them digits.
        /// </summary>
        public static bool IsValidAdharNo(string enteredText)
        {
            if (enteredText.Length < 12 || enteredText.Length > 12)
            {
                return false;
            }
            for (int i = 0; i < enteredText.Length; i++)
            {
                if (!char.IsDigit(enteredText[i]))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The text must contain a run of five letters, a run of four digits and a letter, and be
        /// exactly 10 characters long.
        /// </summary>
        public static bool IsValidPanNo(string enteredText)
        {
            Regex alphapattern = new Regex(@"[a-zA-Z]{5}");
            Regex numPattern = new Regex(@"[0-9]{4}");
            Regex lastalphapattern = new Regex(@"[a-zA-Z]{1}");
            if (!alphapattern.IsMatch(enteredText))
                return false;
            if (!numPattern.IsMatch(enteredText))
                return false;
            if (!lastalphapattern.IsMatch(enteredText))
                return false;

            if (enteredText.Length < 10 || enteredText.Length > 10)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Needs six or more characters, all of them digits; there is no upper length limit.
        /// </summary>
        public static bool IsValidAccountNo(string enteredText)
        {
            if (enteredText.Length < 6)
            {
                return false;
            }
            for (int i = 0; i < enteredText.Length; i++)
            {
                if (!char.IsDigit(enteredText[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This overload only needs six or more characters and, unlike the overload with
        /// errorMessage, does not look for '@'.
        /// </summary>
        public static bool IsValidUPI(string enteredText)
        {
            if (enteredText.Length < 6)
            {
                return false;
            }
            return true;
        }

        public static bool IsValidAccountHolderName(string enteredText)
        {
            if (enteredText.Length < 6)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Length 6 to 11 inclusive; the characters themselves are not checked.
        /// </summary>
        public static bool IsValidIFSC(string enteredText)
        {
            if (enteredText.Length < 6 || enteredText.Length > 11)
            {
                return false;
            }
            return true;
        }
        public static bool IsValidBannkName(string enteredText)
        {
            if (enteredText.Length < 1)
            {
                return false;
            }
            return true;
        }
        public static bool IsValidbankAddress(string enteredText)
        {
            if (enteredText.Length < 5)
            {
                return false;
            }
            return true;
        }


        public static bool IsValidPassword(string enteredText)
        {
            if (enteredText.Length < 3)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Letters only, so spaces, digits and punctuation fail, and empty text fails too.
        /// </summary>
        public static bool IsValidUserName(string enteredText)
        {
            if (enteredText.Length <= 0)
                return false;
            for (int i = 0; i < enteredText.Length; i++)
            {
                if (!char.IsLetter(enteredText[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Needs exactly ten characters, all of them digits.
        /// </summary>
        public static bool IsValidMobileNo(string enteredText)
        {
            if (enteredText.Length < 10 || enteredText.Length > 10)
            {
                return false;
            }

            for (int i = 0; i < enteredText.Length; i++)
            {
                if (!char.IsDigit(enteredText[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsValidEmailId(string enteredText)
        {
            if (!enteredText.Contains("@"))
                return false;
            //Split Email id
            string[] splittedEmail = enteredText.Split('@');
            if (splittedEmail.Length != 2)
                return false;
            // email should be [TRUE:EMail_Name] @ [EMail_Domain]
            //Left part
            if (splittedEmail[0].Length == 0)
                return false;
            //Right Part
            if (splittedEmail[1].Length < 3)
                return false;
            //Check Format
            if (!splittedEmail[1].Contains("."))
                return false;

            for (int i = 0; i < enteredText.Length; i++)
            {
                char character = enteredText[i];
                if (!char.IsLetter(character) && !char.IsNumber(character) && character != '_' && character != '.' && character != '@')
                {
                    return false;
                }
            }

            //-For not consecutive . and @ sign as '..' , '.@' , '@.'
            if (enteredText.Contains("..") || enteredText.Contains(".@") || enteredText.Contains("@.") || enteredText.Contains("._."))
            {
                return false;
            }

            //-Not allow . character in the end as 'hello.com.'
            if (enteredText.EndsWith("."))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Always two decimals, so 3.456 gives "3.46", using the current culture's separator.
        /// </summary>
        public static string ParseFloatIntoString(float valueToParse)
        {
            return valueToParse.ToString("0.00");
        }
        /// <summary>
        /// A win is worth 10 points and a loss 2, and every 25 points is a level. The array holds
        /// the level and the fraction toward the next one: 3 wins and 1 loss give 32 points, which
        /// is level 1 and 7/25 = 0.28.
        /// </summary>
        public static float[] GetUserLevel(int winMatches, int loseMatches)
        {
            int points = winMatches * 10 + loseMatches * 2;
            int level = points / 25;
            float leftPoint = (points % 25);
            return new float[] { level, leftPoint / 25 };
        }
        /// <summary>
        /// Sums columns 0 and 1 of rows 1 to 3, leaving out row 0 and the later columns. The array
        /// needs at least four rows and two columns.
        /// </summary>
        public static int GetTotalWinMatches(int[,] matchCounts)
        {
            int winingsCount = 0;
            winingsCount += matchCounts[1, 0];
            winingsCount += matchCounts[2, 0];
            winingsCount += matchCounts[3, 0];
            winingsCount += matchCounts[1, 1];
            winingsCount += matchCounts[2, 1];
            winingsCount += matchCounts[3, 1];
            return winingsCount;
        }
        /// <summary>
        /// Sums columns 2 and 3 of rows 1 to 3, so the array needs at least four rows and four
        /// columns.
        /// </summary>
        public static int GetTotalLoseMatches(int[,] matchCounts)
        {
            int losingsCount = 0;
            losingsCount += matchCounts[1, 2];
            losingsCount += matchCounts[2, 2];
            losingsCount += matchCounts[3, 2];
            losingsCount += matchCounts[1, 3];
            losingsCount += matchCounts[2, 3];
            losingsCount += matchCounts[3, 3];
            return losingsCount;
        }

        /// <summary>
        /// Moves items one at a time from random positions into a new list, giving a random order
        /// and leaving the source list empty. A null source gives an empty list.
        /// </summary>
        public static List<T> ShuffleList<T>(this List<T> listToShuffle)
        {
            List<T> shuffledList = new List<T>();
            while (listToShuffle != null && listToShuffle.Count > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, listToShuffle.Count);
                shuffledList.Add(listToShuffle[randomIndex]);
                listToShuffle.RemoveAt(randomIndex);
            }
            return shuffledList;
        }

        /// <summary>
        /// Writes each UTF-16 code unit plus the key as a decimal number followed by '_', so "AB"
        /// with key 5 gives "70_71_".
        /// </summary>
        public static string EncodeData(string dataToEncode, int encodingKey)
        {
            if (dataToEncode.Length < 0)
                return "";
            string encodedData = "";
            for (int i = 0; i < dataToEncode.Length; i++)
            {
                int convertedVal = Convert.ToInt32(dataToEncode[i]);
                convertedVal = convertedVal + encodingKey;
                encodedData += convertedVal.ToString() + "_";
            }
            return encodedData;
        }
        /// <summary>
        /// Splits on '_' and skips empty pieces, such as the one after the trailing separator. Each
        /// remaining piece has the key subtracted and is cast back to char. A piece that is not an
        /// integer makes Int32.Parse throw.
        /// </summary>
        public static string DecodeData(string dataToDecode, int decodingKey)
        {
            if (dataToDecode.Length < 0)
                return "";
            string[] decodeData = dataToDecode.Split('_');
            string decodedString = "";
            for (int i = 0; i < decodeData.Length; i++)
            {
                if (decodeData[i].Length > 0)
                {
                    int temp = Int32.Parse(decodeData[i]);
                    temp = temp - decodingKey;
                    decodedString += ((char)temp).ToString();
                }
            }
            return decodedString;
        }

        /// <summary>
        /// Scales the texture down so its longer side is at most maxSize and keeps the aspect
        /// ratio; smaller textures keep ratio 1 and are copied at their own size. Example:
        /// 2000x1000 with maxSize 500 gives ratio 0.25 and a 500x250 result. The source's
        /// filterMode is left set to Point after the call.
        /// </summary>
        public static Texture2D ResizeTexture(this Texture2D source, float maxSize)
        {
            //*** Variables
            float i_sourceWidth, i_sourceHeight;
            float i_destWidth, i_destHeight;
            float i_ratio = 1;

            //*** Get the source size
            i_sourceWidth = source.width;
            i_sourceHeight = source.height;

            if (i_sourceHeight > i_sourceWidth && i_sourceHeight > maxSize)
            {
                i_ratio = maxSize / i_sourceHeight;
            }
            else if (i_sourceWidth > maxSize)
            {
                i_ratio = maxSize / i_sourceWidth;
            }

            i_destWidth = i_sourceWidth * i_ratio;
            i_destHeight = i_sourceHeight * i_ratio;



            //*** Make my temporary texture and read source texture into it
            source.filterMode = FilterMode.Point;
            // The pixels are read from the active RenderTexture, so rt must stay active until
            // ReadPixels and Apply are done. It is then deactivated and released.
            RenderTexture rt = RenderTexture.GetTemporary((int)i_destWidth, (int)i_destHeight);
            rt.filterMode = FilterMode.Point;
            RenderTexture.active = rt;
            Graphics.Blit(source, rt);

            //*** read resized texture
            Texture2D result = new Texture2D((int)i_destWidth, (int)i_destHeight);
            result.ReadPixels(new Rect(0f, 0f, (int)i_destWidth, (int)i_destHeight), 0, 0);
            result.Apply();

            //*** Clean Up
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt);

            return result;
        }

        /// <summary>
        /// Draws the source into a temporary float RenderTexture and reads it back into a new
        /// Texture2D. The previously active RenderTexture is restored afterwards, so the caller's
        /// render target is unchanged.
        /// </summary>
        public static Texture2D DuplicateTexture(this Texture2D source)
        {
            RenderTexture temp = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.ARGBFloat, RenderTextureReadWrite.Linear);
            Graphics.Blit(source, temp);
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = temp;
            Texture2D clonedTexture = new Texture2D(source.width, source.height);
            clonedTexture.ReadPixels(new Rect(0, 0, temp.width, temp.height), 0, 0);
            clonedTexture.Apply();
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(temp);
            return clonedTexture;
        }

        /// <summary>
        /// Wraps the whole texture in a sprite with a centred pivot at 100 pixels per unit. Without
        /// a name, one such as "sprite42" is built from a random number from 1 to 99. A null
        /// texture returns null.
        /// </summary>
        public static Sprite ConvertIntoSprite(this Texture2D m_texture, string spriteName = "")
        {
            if (m_texture != null)
            {
                if (string.IsNullOrEmpty(spriteName))
                    spriteName = "sprite" + UnityEngine.Random.Range(1, 100).ToString();
                Rect rect = new Rect(0, 0, m_texture.width, m_texture.height);
                Sprite m_sprit = Sprite.Create(m_texture, rect, new Vector2(0.5f, 0.5f), 100.0f);
                m_sprit.name = spriteName;
                return m_sprit;
            }
            return null;
        }

        /// <summary>
        /// Joins the prefix and the user id, then fills with random characters up to charLimit. If
        /// that text is over the limit by two or more and is at least seven characters long, it is
        /// cut to the six characters before its last one. Free room gets two digits and then
        /// letters, or only letters when two or fewer places remain. Prefix "ORD", user id 42 and
        /// charLimit 10 give "ORD42" plus two digits and three letters. With charLimit -1 the
        /// prefix and user id come back unchanged.
        /// </summary>
        public static string GetOrderId(string prefixName, int charLimit = -1)
        {
            string id = "";
            id = prefixName + PlayerDataManager.GetPlayerGameDetails().userId;
            int left = charLimit - id.Length;
            if (charLimit > 0 && left < -1 && id.Length >= 7)
            {
                id = id.Substring(id.Length - 7, 6);
                left = charLimit - id.Length;
            }
            int alpLength = left - 2;
            if (alpLength > 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    id += UnityEngine.Random.Range(0, 10);
                }
                for (int i = 0; i < alpLength; i++)
                {
                    id += GetCharacterAtIndex(UnityEngine.Random.Range(0, 26));
                }
            }
            else
            {
                for (int i = 0; i < left; i++)
                {
                    id += GetCharacterAtIndex(UnityEngine.Random.Range(0, 26));
                }
            }
            return id;
        }

        /// <summary>
        /// Indexes 0 to 23 map to lowercase letters, and any other index gives 'z'.
        /// </summary>
        static char GetCharacterAtIndex(int index)
        {
            switch (index)
            {
                case 0:
                    return 'a';
                case 1:
                    return 'b';
                case 2:
                    return 'c';
                case 3:
                    return 'd';
                case 4:
                    return 'e';
                case 5:
                    return 'f';
                case 6:
                    return 'g';
                case 7:
                    return 'h';
                case 8:
                    return 'i';
                case 9:
                    return 'j';
                case 10:
                    return 'k';
                case 11:
                    return 'l';
                case 12:
                    return 'm';
                case 13:
                    return 'n';
                case 14:
                    return 'o';
                case 15:
                    return 'p';
                case 16:
                    return 'q';
                case 17:
                    return 'r';
                case 18:
                    return 's';
                case 19:
                    return 't';
                case 20:
                    return 'u';
                case 21:
                    return 'v';
                case 22:
                    return 'x';
                case 23:
                    return 'y';
                default:
                    return 'z';

            }
        }
    }
}
