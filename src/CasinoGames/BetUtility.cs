/*
 * Builds the bet slots of each game's table from the scene hierarchy, turns placed bets into the
 * JSON request sent to the server, and turns the server's record of bets back into BetHistory
 * entries. The table builders walk the children of a betting Transform and give each slot a server
 * bet-type code, mostly from ParseIntoServerBetType; most builders also wire the slot's
 * BetButtonScript to the click and long-press callbacks. ParseBetIntoServerReadableForm groups
 * nonzero bets by code through GetListOfBets and serializes them with the room id and total.
 * ParseServerGivenBetData reads the reply the other way, using GetSpecialBetNumber to turn a code
 * back into a position name, so a code changed in one map changes how stored bets read back.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using LitJson;
using System.Linq;

namespace CasinoGames {
    public static class BetUtility
    {
        #region ROULETTE
        /// <summary>
        /// Each child of bettingParent is a group whose own children are the bet slots. If the
        /// group name holds "spec", each slot's own name picks its code; otherwise the group name
        /// sets one code for all its slots, so a group named "Split" gives "4" to every child.
        /// Unlike the other builders, this one makes no Init call on the buttons.
        /// </summary>
        public static List<BetData> InitialiszeRouletteTable(Transform bettingParent)
        {

            List<BetData> betDataList = new List<BetData>();
            for (int i = 0; i < bettingParent.childCount; i++)
            {

                // Lower-cased so that "spec" and the later substring tests match whatever the case
                // in the hierarchy.
                string betName = bettingParent.GetChild(i).transform.name.ToLower();
                bool special = betName.Contains("spec");

                // "0" is only a starting value for special groups and is replaced slot by slot in
                // the inner loop.
                string serverString = "0";

                if (!special)
                {
                    serverString = ParseIntoServerBetType(betName);
                }

                for (int j = 0; j < bettingParent.GetChild(i).childCount; j++)
                {
                    if (special)
                    {
                        //logic for special betting
                        betName = bettingParent.GetChild(i).GetChild(j).name;

                        // For a special group the slot's name is parsed without lower-casing here;
                        // ParseIntoServerBetType lower-cases it itself.
                        serverString = ParseIntoServerBetType(betName);
                    }
                    betDataList.Add(BetData.CreateRouletteInstance(bettingParent.GetChild(i).GetChild(j).gameObject,serverString));
                }
            }
            return betDataList;
        }
        #endregion

        #region AndarBahar
        /// <summary>
        /// Looks for children named "Andar" and "Bahar" under "SpecialButtons" and gives them codes
        /// "18" and "19", which GetSpecialBetNumber maps back to those same names. A button that is
        /// not found is skipped, so the list holds zero, one or two entries.
        /// </summary>
        public static List<BetData> InitializeAndarBaharTimerInstance(Transform bettingParent, Action<string> onClickonNumber = null, Action<string> onLongPressOrRightClick = null)
        {
            List<BetData> andarBaharBetData = new List<BetData>();
            Transform playTable = bettingParent.transform.Find("SpecialButtons");
            string betName = "Andar";
           if( CommonUtility.TryGetComponentInChild(playTable, betName,out BetButtonScript andarButton)){
                andarBaharBetData.Add(BetData.CreateAndarBaharIntance(andarButton.gameObject, betName, "18"));
                andarButton.Init(betName, onClickonNumber, onLongPressOrRightClick);
            }
            betName = "Bahar";
            if (CommonUtility.TryGetComponentInChild(playTable, betName, out BetButtonScript baharButton))
            {
                andarBaharBetData.Add(BetData.CreateAndarBaharIntance(baharButton.gameObject, betName, "19"));
                baharButton.Init(betName, onClickonNumber, onLongPressOrRightClick);
            }

            return andarBaharBetData;
        }
        #endregion

        #region UTILITIES
        public static string ShowBalanceFormat(double amt)
        {
            // Whole amounts print without decimals and others with two places, e.g. 12 gives "12"
            // and 12.5 gives "12.50".
            return IsDecimal(amt) ? amt.ToString("0.00") : amt.ToString();
        }

        public static bool IsDecimal(double amt)
        {
            // amt % 1 is the fractional part, so any nonzero remainder means the amount is not
            // whole; 3.0 gives 0 and 3.25 gives 0.25.
            return amt % 1 != 0;
        }


        #endregion

        #region FUN_TARGET

        /// <summary>
        /// Slots under "ChipsBg" are numbered by their position among its children, starting at 1,
        /// and all get code "0". The hierarchy order therefore sets the numbers, and reordering
        /// children renumbers the bets.
        /// </summary>
        public static List<BetData> InitializeFunTargetTable(Transform bettingParent, Action<string> onClickonNumber, Action<string> onLongPressOrRightClick)
        {

            List<BetData> betDataList = new List<BetData>();
            Transform playTable = bettingParent.Find("ChipsBg");

            for (int i = 0; i < playTable.childCount; i++)
            {
                betDataList.Add(BetData.CreateFunTargetInstance(playTable.GetChild(i).gameObject, (i + 1).ToString(), "0"));
                playTable.GetChild(i).GetComponent<BetButtonScript>().Init((i + 1).ToString(),onClickonNumber, onLongPressOrRightClick);
            }

            return betDataList;
        }


        /// <summary>
        /// Same numbering as InitializeFunTargetTable, but the slots are the direct children of
        /// bettingParent and each is built through CreateFunTargetTimerInstance.
        /// </summary>
        public static List<BetData> InitializeFunTargetTimerTable(Transform bettingParent, Action<string> onClickonNumber, Action<string> onLongPressOrRightClick)
        {

            List<BetData> betDataList = new List<BetData>();

            for (int i = 0; i < bettingParent.childCount; i++)
            {
                betDataList.Add(BetData.CreateFunTargetTimerInstance(bettingParent.GetChild(i).gameObject, (i + 1).ToString(), "0"));
                bettingParent.GetChild(i).GetComponent<BetButtonScript>().Init((i + 1).ToString(),onClickonNumber, onLongPressOrRightClick);
            }

            return betDataList;
        }
        #endregion


        #region SPIN2WINPRO
        /// <summary>
        /// Numbered slots from "ChipsPlaceArea" get positions "1" to "n" and code "0". Each option
        /// button is named by its object name and coded by ParseIntoServerBetType, so a name that
        /// parser does not know is logged and sent as code "0".
        /// </summary>
        public static List<BetData> InitializeSpin2WinProTimer(Transform bettingParent, Action<string> onClickonNumber, Action<string> onLongPressOrRightClick)
        {

            List<BetData> betDataList = new List<BetData>();
            Transform playTable = bettingParent.transform.Find("ChipsPlaceArea");
            Transform options = bettingParent.transform.Find("SpeiclButtons");
            for (int i = 0; i < playTable.childCount; i++)
            {
                betDataList.Add(BetData.CreateFunTargetTimerInstance(playTable.GetChild(i).gameObject, (i + 1).ToString(), "0"));
                playTable.GetChild(i).GetComponent<BetButtonScript>().Init((i + 1).ToString(),onClickonNumber, onLongPressOrRightClick);
            }
            for (int i = 0; i < options.childCount; i++)
            {
                string nameRef = options.GetChild(i).name;
                string serverRef = ParseIntoServerBetType(nameRef);
                betDataList.Add(BetData.CreateFunTargetTimerInstance(options.GetChild(i).gameObject, nameRef, serverRef));
                options.GetChild(i).GetComponent<BetButtonScript>().Init(nameRef,onClickonNumber, onLongPressOrRightClick);
            }
            return betDataList;
        }
        #endregion

        #region //!COMMON---------

        // this method is used to convert based on server given value
        public static List<BetHistory> ParseServerGivenBetData(JsonData  data  )
        {
            // The reply is one object keyed by bet-type code. Code "0" holds straight bets as one
            // {position: amount} object or an array of them; codes 4, 10, 11 and 12 hold arrays of
            // {amount: [numbers]} objects; every other code holds a single amount for the whole
            // bet.
            List<BetHistory> betHistories = new List<BetHistory>();

            // Serialized text of three characters or fewer, such as "{}" or "[]", counts as no
            // bets and returns null rather than an empty list, so callers must check for null.
            if ( data.ToJson().Length <= 3 ) { return null;}

            // The Newtonsoft round trip is used only to list the keys; every value is read back
            // from the LitJson data by that key.
            Dictionary<string,object> betsByType = data.ToJson().ParseIntoObject<Dictionary<string,object>>();
            List<string> betTypes = new List<string>();
            
            foreach(KeyValuePair<string, object> kvp in betsByType)
            {
                betTypes.Add(kvp.Key);
            }
            for (int i = 0; i < betTypes.Count; i++)
            {

                if (betTypes[i] == "0")
                {
                   
                        // An array reply such as [{"5":10},{"17":20}] gives two entries, position
                        // "5" for 10 and position "17" for 20.
                        if(data[betTypes[i]].IsArray)
                        {
                             var straightBetList = data[betTypes[i]].ToJson().ParseIntoObject<List<Dictionary<string, long>>>();
                            betHistories.AddRange(ParseDataIntoBetHistory(straightBetList));
                            continue;
                        }
                        var straightBets = data[betTypes[i]].ToJson().ParseIntoObject<Dictionary<string, long>>();
                        betHistories.AddRange(ParseDataIntoBetHistory(straightBets));
                        continue;
                    
                }
                else if (betTypes[i] == "4" || betTypes[i] == "10" || betTypes[i] == "11" || betTypes[i] == "12")
                {
                    // Grouped bets such as {"4":[{"50":[1,2]}]} give position "1_2" for an amount
                    // of 50.
                    var groupedBets = data[betTypes[i]].ToJson().ParseIntoObject<List<Dictionary<string, long[]>>>();
                    betHistories.AddRange(ParseDataIntoBetHistory(groupedBets));
                    continue;

                }
                else
                {
                    var speciaBet = GetSpecialBetNumber(betTypes[i]);
                    // The amount is parsed from the value's text, e.g. {"7":100} gives position
                    // "1_2_3_4_5_6_7_8_9_10_11_12" for 100; a code GetSpecialBetNumber does not
                    // know becomes position "0".
                    betHistories.Add(new BetHistory(speciaBet, double.Parse(data[betTypes[i]].ToString())));
                    continue;
                }

            }

            return betHistories;
        }

        /// <summary>
        /// Flattens one {position: amount} object into one entry per key, in enumeration order.
        /// </summary>
        private static List<BetHistory> ParseDataIntoBetHistory(Dictionary<string, long> dictionaryData)
        {
            List<BetHistory> betHistories = new List<BetHistory>();
            foreach (KeyValuePair<string, long> data in dictionaryData)
            {
                betHistories.Add(new BetHistory(data.Key, data.Value));
            }
            return betHistories;
        }
        /// <summary>
        /// Flattens a list of {position: amount} objects into one list, keeping list order and then
        /// key order within each object.
        /// </summary>
        private static List<BetHistory> ParseDataIntoBetHistory(List<Dictionary<string, long>> dictionaryData)
        {
            List<BetHistory> betHistories = new List<BetHistory>();
            for (int i = 0; i < dictionaryData.Count; i++)
            {
                foreach (KeyValuePair<string, long> data in dictionaryData[i])
                {
                    betHistories.Add(new BetHistory(data.Key, data.Value));
                }
            }
            return betHistories;
        }

        /// <summary>
        /// For grouped bets the key is the amount and the value is the numbers covered, e.g.
        /// {"25":[0,3]} gives position "0_3" for 25. A key that is not a number makes double.Parse
        /// throw a FormatException.
        /// </summary>
        private static List<BetHistory> ParseDataIntoBetHistory(List<Dictionary<string, long[]>> dictionaryData)
        {
            List<BetHistory> betHistories = new List<BetHistory>();
            for (int i = 0; i < dictionaryData.Count; i++)
            {
                foreach (KeyValuePair<string, long[]> data in dictionaryData[i])
                {
                    string betPosition = "";
                    long[] numbers = data.Value;
                    // Numbers are joined with "_" between them and none after the last, so
                    // [1,2,4,5] becomes "1_2_4_5" and an empty array gives "".
                    for (int j = 0; j < numbers.Length; j++)
                    {
                        betPosition += numbers[j].ToString();
                        if (j < numbers.Length - 1)
                        {
                            betPosition += "_";
                        }
                    }

                    betHistories.Add(new BetHistory(betPosition, double.Parse(data.Key)));
                }
            }

            return betHistories;
        }

        //This method is used for convert placed bets into the server request format

        public static string ParseBetIntoServerReadableForm(this List<BetData> betData, Scenes m_scene,double _totalBetPlaceAmt)
        {
            // Bets of zero or less are dropped here and the rest come back grouped, one group per
            // code.
            List<BetLocalData> betGroups = GetListOfBets(betData);
            bool isAdvanceBet;

            // The listed scenes send bets keyed by code; any other scene sends every bet under
            // code "0" as a flat list.
            switch (m_scene)
            {
                case Scenes.AmericanRoulette:
                case Scenes.RouletteTimer:
                case Scenes.FunCasino:
                case Scenes.GoldenJackpot:
                case Scenes.Spin2WinProTimer:
                case Scenes.AndarBahar:
                    isAdvanceBet = true;
                    break;
                
                default:
                    isAdvanceBet = false;
                    break;
            }
            Dictionary<object, object> betsByType = new Dictionary<object, object>();

            if (isAdvanceBet)
            {
                for (int i = 0; i < betGroups.Count; i++)
                {
                    string betType = betGroups[i].betType;
                    // These are the codes whose bets go out one entry per position; every other
                    // code is sent as one summed amount.
                    if (betType == "0" || betType == "4" || betType == "10" || betType == "11" || betType == "12")
                    {
                        List<object> outData = new List<object>();
                        for (int j = 0; j < betGroups[i].betHistory.Count; j++)
                        {
                            Dictionary<object, object> positionBet = new Dictionary<object, object>();
                            if (betGroups[i].betHistory[j].betPosition.Contains("_"))
                            {
                                // A position with "_" covers several numbers and is sent in the
                                // reversed shape amount to numbers, e.g. position "1_2" for 50
                                // becomes {50:[1,2]}, the shape ParseServerGivenBetData reads for
                                // grouped codes. The cast to long drops any fraction, so 12.9 is
                                // sent as 12.
                                var betPosition = betGroups[i].betHistory[j].betPosition.Split("_");
                                positionBet.Add((long)betGroups[i].betHistory[j].betAmount, (betPosition.ConvertoToInt()));
                            }
                            else
                            {
                                // A single position is sent as {position: amount}, e.g. {"17":20}.
                                positionBet.Add(betGroups[i].betHistory[j].betPosition, (long)betGroups[i].betHistory[j].betAmount);
                            }

                            outData.Add(positionBet);
                        }

                        // Each code is added once, since GetListOfBets returns at most one group
                        // per code; a second Add of the same key would throw.
                        betsByType.Add(betType, outData);
                    }
                    else
                    {
                        // Outside bets send one amount per type: the entries of that type added up.
                        if (betGroups[i].betHistory.Count > 0)
                        {
                            // The sum is taken before the cast, so 10.5 and 20.5 are sent as 31.
                            betsByType.Add(betType, (long)betGroups[i].betHistory.Sum(x => x.betAmount));
                        }

                    }
                }
            }

            else
            {
                // Every bet becomes its own one-entry object, whatever its code, e.g.
                // {"0":[{"5":10},{"17":20}]}.
                List<object> outList = new List<object>();
                for (int i = 0; i < betGroups.Count; i++)
                {

                    for (int j = 0; j < betGroups[i].betHistory.Count; j++)
                    {
                        Dictionary<object, object> positionBet = new Dictionary<object, object>();
                        positionBet.Add(betGroups[i].betHistory[j].betPosition, (long)betGroups[i].betHistory[j].betAmount);
                        outList.Add(positionBet);
                    }
                }
                betsByType.Add("0", outList);
            }
            // Newtonsoft writes the anonymous object as {"roomId":…,"totalBetAmount":…,"bets":{…}}
            // with the dictionary keys as property names. The total is sent as passed in, not
            // summed from the bets.
            return new
            {
                roomId = GameManager.instance.GetCurrentRoomData().roulleteRoomId,
                totalBetAmount = _totalBetPlaceAmt,
                bets = betsByType
            }.ParseIntoString();
        }
        /// <summary>
        /// Each bet is matched against the groups by a linear search on its code, so groups keep
        /// the order in which codes first appear and no code repeats.
        /// </summary>
        private static List<BetLocalData> GetListOfBets(List<BetData> betDataList)
        {
            List<BetLocalData> betGroups = new List<BetLocalData>();
            for (int i = 0; i < betDataList.Count; i++)
            {
                // Slots with no chips, or with a negative total, never reach the request.
                if (betDataList[i].totalBetAmt <= 0)
                {
                    continue;
                }
                bool found = false;
                for (int j = 0; j < betGroups.Count; j++)
                {
                    if (betGroups[j].betType == betDataList[i].betTypeIndex)
                    {
                        betGroups[j].betHistory.Add(new BetHistory(betDataList[i]));
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    BetLocalData betGroup = new BetLocalData();
                    betGroup.betType = betDataList[i].betTypeIndex;
                    betGroup.betHistory.Add(new BetHistory(betDataList[i]));
                    betGroups.Add(betGroup);
                }

            }
            return betGroups;
        }

        public static int ConvertoToInt(this string str)
        {
            // Null or empty text gives 0; any other text that is not an integer makes int.Parse
            // throw a FormatException.
            if(string.IsNullOrEmpty(str))
            {
                return 0;
            }

            return int.Parse(str);
        }

        public static int[] ConvertoToInt(this string[] str)
        {
            // Converts each piece on its own, so "3__5".Split("_") gives ["3","","5"] and then
            // [3,0,5].
            int[] numbers = new int[str.Length];
            for (int i = 0; i < str.Length; i++)
            {
                if(string.IsNullOrEmpty(str[i]))
                {
                    numbers[i] = 0;
                }
                else
                {
                    numbers[i] = int.Parse(str[i]);
                }
            }

            return numbers;
        }

        /// <summary>
        /// Turns a server code back into the position name used on the table, e.g. "15" gives
        /// "1_4_7_10_13_16_19_22_25_28_31_34"; any code not listed gives "0".
        /// </summary>
        private static string GetSpecialBetNumber(string betType)
        {
            switch (betType)
            {
                //Special bets
                case "31":
                    return "RedColor";
                case "32":
                    return "GreenColor";
                case "33":
                    return "PurpleColor";
                case "0":
                    return "Straight";
                case "4":
                    return "Split";
                case "10":
                    return "Street";
                case "11":
                    return "Corner";
                case "12":
                    return "Line";
                case "7":
                    return "1_2_3_4_5_6_7_8_9_10_11_12";
                case "8":
                    return "13_14_15_16_17_18_19_20_21_22_23_24";
                case "9":
                    return "25_26_27_28_29_30_31_32_33_34_35_36";
                case "5":
                    return "1_2_3_4_5_6_7_8_9_10_11_12_13_14_15_16_17_18";
                case "6":
                    return "19_20_21_22_23_24_25_26_27_28_29_30_31_32_33_34_35_36";
                case "1":
                    return "2_4_6_8_10_12_14_16_18_20_22_24_26_28_30_32_34_36";
                case "2":
                    return "1_3_5_7_9_11_13_15_17_19_21_23_25_27_29_31_33_35";
                case "13":
                    return "1_3_5_7_9_12_14_16_18_19_21_23_25_27_30_32_34_36";
                case "14":
                    return "2_4_6_8_10_11_13_15_17_20_22_24_26_28_29_31_33_35";
                case "15":
                    return "1_4_7_10_13_16_19_22_25_28_31_34";
                case "16":
                    return "2_5_8_11_14_17_20_23_26_29_32_35";
                case "17":
                    return "3_6_9_12_15_18_21_24_27_30_33_36";
                case "18":
                    return "Andar";
                case "19":
                    return "Bahar";
                default:
                    return "0";
            }

        }

        private static string ParseIntoServerBetType(string betType)
        {
            // The tests run in order and the first match wins, so order matters: "RedColor" hits
            // the "redcolor" test and gives "31", while "Red" misses it and falls through to the
            // later "red" test, giving "13".
            betType = betType.ToLower();
            if (betType.Contains("stra"))
            {
                return "0";
            }
            else if (betType.Contains("split"))
            {
                return "4";
            }
            else if (betType.Contains("stre"))
            {
                return "10";
            }
            else if (betType.Contains("corn"))
            {
                return "11";
            }
            else if (betType.Contains("line"))
            {
                return "12";
            }
            else if (betType.Contains("circle"))
            {
                return "50";
            }
            else if (betType.Contains("redcolor"))
            {
                return "31";
            }
            else if (betType.Contains("greencolor"))
            {
                return "32";
            }
            else if (betType.Contains("purplecolor"))
            {
                return "33";
            }

            // Exact names that list the numbers a bet covers, reached only when none of the
            // substring tests above matched.
            switch (betType)
            {
                //for games specific
                case "1_2_3_4_5_6_7_8_9_10_11_12":
                    return "7";
                case "13_14_15_16_17_18_19_20_21_22_23_24":
                    return "8";
                case "25_26_27_28_29_30_31_32_33_34_35_36":
                    return "9";

                // These four names all share code "51".
                case "37_3s12_15s32_35s26":
                case "37_2_3s37_2_3s4_7s12_15s18_21s19_22s25_26_28_29s25_26_28_29":
                case "1s6_9s14_17s17_20s31_34":
                case "5_8s10_11s13_16s23_24s27_30s33_36":
                    {
                        return "51";
                    }

                case "1_2_3_4_5_6_7_8_9_10_11_12_13_14_15_16_17_18":
                    return "5";
                case "19_20_21_22_23_24_25_26_27_28_29_30_31_32_33_34_35_36":
                    return "6";
                case "2_4_6_8_10_12_14_16_18_20_22_24_26_28_30_32_34_36":
                    return "1";
                case "1_3_5_7_9_11_13_15_17_19_21_23_25_27_29_31_33_35":
                    return "2";
                case "1_3_5_7_9_12_14_16_18_19_21_23_25_27_30_32_34_36":
                    return "13";
                case "2_4_6_8_10_11_13_15_17_20_22_24_26_28_29_31_33_35":
                    return "14";
                case "1_4_7_10_13_16_19_22_25_28_31_34":
                    return "15";
                case "2_5_8_11_14_17_20_23_26_29_32_35":
                    return "16";
                case "3_6_9_12_15_18_21_24_27_30_33_36":
                    return "17";
                default:
                    break;
            }
            // Fallback tests on the text labels, e.g. a name holding "1st twe" gives "7".
            if (betType.Contains("1st twe"))
            {
                return "7";
            }
            if (betType.Contains("2nd twe"))
            {
                return "8";
            }
            if (betType.Contains("3rd twe"))
            {
                return "9";
            }

            if (betType.Contains("1 to 18"))
            {
                return "5";
            }
            if (betType.Contains("19 to 36"))
            {
                return "6";
            }
            if (betType.Contains("even"))
            {
                return "1";
            }
            if (betType.Contains("odd"))
            {
                return "2";
            }
            if (betType.Contains("red"))
            {
                return "13";
            }
            if (betType.Contains("black"))
            {
                return "14";
            }
            if (betType.Contains("1st row"))
            {
                return "15";
            }
            if (betType.Contains("2nd row"))
            {
                return "16";
            }
            if (betType.Contains("3rd row"))
            {
                return "17";
            }

            // A name matching nothing is logged and returned as code "0", the same code as a
            // straight bet.
            Debug.LogError("Unhandled bet type found = " + betType);
            return "0";
        }
        #endregion
    }
}
