// Stand-in for Fabric Answers (records and logs each call, sends nothing); not the real plug-in.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Fabric.Answers
{
    /// <summary>
    /// Each call is added to Calls as one line of its name and the arguments given (nulls left out),
    /// e.g. "LogCustom level_start level=3" or "LogPurchase price=0.99 currency=USD success=true itemName=Unlock",
    /// and logged. A test may read and clear Calls.
    /// </summary>
    public static class Answers
    {
        public static readonly List<string> Calls = new List<string>();

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
            Record("LogCustom " + eventName, customAttributes);
        }

        public static void LogLevelEnd(string levelName, double? score = null, bool? success = null, Dictionary<string, object> customAttributes = null)
        {
            Record("LogLevelEnd " + levelName + Pair("score", score) + Pair("success", success), customAttributes);
        }

        public static void LogPurchase(decimal? price = null, string currency = null, bool? success = null, string itemName = null, string itemType = null, string itemId = null, Dictionary<string, object> customAttributes = null)
        {
            Record("LogPurchase" + Pair("price", price) + Pair("currency", currency) + Pair("success", success)
                + Pair("itemName", itemName) + Pair("itemType", itemType) + Pair("itemId", itemId), customAttributes);
        }

        private static string Pair(string key, object value)
        {
            if (value == null)
            {
                return "";
            }
            string text = value is bool ? ((bool)value ? "true" : "false") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            return " " + key + "=" + text;
        }

        private static void Record(string line, Dictionary<string, object> customAttributes)
        {
            if (customAttributes != null)
            {
                foreach (KeyValuePair<string, object> attribute in customAttributes)
                {
                    line += Pair(attribute.Key, attribute.Value);
                }
            }
            Calls.Add(line);
            Debug.Log("Fabric Answers: " + line);
        }
    }
}
