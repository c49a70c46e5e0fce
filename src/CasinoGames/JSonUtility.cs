/*
 * Extension helpers over two JSON libraries: Newtonsoft for typed parsing and serializing, LitJson
 * for reading server replies as JsonData. The reply readers accept an object or an array, and for
 * an array read only the first element, expecting fields named success, data and message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using LitJson;

namespace CasinoGames
{
    public static class  JsonUtility
    {

        #region ============ Newtonsoft Json ============
        public static T ParseIntoObject<T>(this string jsonData)
        {
             return JsonConvert.DeserializeObject<T>(jsonData);

        }
        public static string ParseIntoString(this object jsonObject)
        {
             return JsonConvert.SerializeObject(jsonObject);

        }
		#endregion
		#region ============ LitJson ============
		public static JsonData ParseIntoJsonObject(this string jsonString)
        {
            if(string.IsNullOrEmpty(jsonString)) { return null; }
             return JsonMapper.ToObject(jsonString);

        }

		public static string ConvertToValidJson(this string jsonData)
        {
             // JToken.ToString() writes indented JSON by default, so this reformats the text;
             // input that is not JSON throws.
             return JToken.Parse(jsonData).ToString();
        }

        public static string RemoveJsonBrackets(this string jsonString)
        {
            // Strips the first and last characters when the text starts with "[" and is longer
            // than two, e.g. [{"a":1}] becomes {"a":1}; "[]" comes back unchanged. The last
            // character is removed without checking that it is "]".
            if (jsonString.Length > 2 && jsonString.StartsWith("["))
            {
                return jsonString.Substring(1, jsonString.Length - 2);
            }
            return jsonString;
        }

        public static bool IsValidJson(this string jsonData)
        {
            // Only a shape check: after spaces are removed the text must start with "{" or "[";
            // tabs and newlines are not removed, and the rest is never parsed.
            jsonData = jsonData.Replace(" ", "");

            return jsonData.StartsWith("{") || jsonData.StartsWith("[");
        }

        public static bool IsSuccessValueAtLeastOne(this JsonData data)
        {
            if(data.IsArray)
            {
                // success is read as an integer, so "2" counts here, while IsSuccess accepts only
                // the exact text "1"; a non-numeric value throws a FormatException.
                return int.Parse(data[0]["success"].ToString()) >= 1;
            }
            return int.Parse( data["success"].ToString()) >= 1;
        }
        public static bool IsSuccess(this JsonData data)
        {
            if(data.IsArray)
            {
                return data[0]["success"].ToString() == "1";
            }
            return data["success"].ToString() == "1";
        }
        public static JsonData ExtractData(this JsonData data)
        {
            if (data.IsArray)
            {
                return data[0]["data"];
            }
            return data["data"];
        }

        public static string GetMessage(this JsonData data)
        {
            if (data.IsArray)
            {
                return data[0]["message"].ToString() ;
            }
            return  data["message"].ToString() ;
        }
#endregion


		public static string[] ParseCollectionIntoArray(this ICollection<string> collection)
		{
			// Null gives null; otherwise the array follows the collection's enumeration order.
			if (collection == null)
				return null;

			string[] stringArray = new string[collection.Count];
			collection.CopyTo(stringArray, 0);
			return stringArray;
		}
	}
}
