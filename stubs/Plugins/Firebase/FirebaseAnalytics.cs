// Stand-in for Firebase Analytics (records and logs each call, sends nothing); not the real plug-in.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>
    /// Each call is added to Calls as one line, e.g. "LogEvent select_content content_type=x item_id=jar",
    /// "SetUserProperty user_type=free" or "SetCurrentScreen Main", and logged. A test may read and clear Calls.
    /// </summary>
    public static class FirebaseAnalytics
    {
        public const string EventAddToCart = "add_to_cart";
        public const string EventBeginCheckout = "begin_checkout";
        public const string EventSelectContent = "select_content";
        public const string ParameterContentType = "content_type";
        public const string ParameterItemCategory = "item_category";
        public const string ParameterItemId = "item_id";
        public const string ParameterItemLocationId = "item_location_id";
        public const string ParameterItemName = "item_name";
        public const string ParameterQuantity = "quantity";

        /// <summary>
        /// Calls is not part of the real plug-in's API. Nothing here trims it, so it keeps every
        /// recorded line until a test clears it.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public static void LogEvent(string name)
        {
            Record("LogEvent " + name);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string line = "LogEvent " + name;
            foreach (Parameter parameter in parameters ?? new Parameter[0])
            {
                line += " " + parameter;
            }
            Record(line);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Record("SetCurrentScreen " + screenName + (screenClass == null ? "" : " " + screenClass));
        }

        public static void SetUserProperty(string name, string property)
        {
            Record("SetUserProperty " + name + "=" + property);
        }

        /// <summary>
        /// Unlike the real plug-in, which passes events to Firebase, Record only adds the line to
        /// Calls and writes it to the engine log.
        /// </summary>
        private static void Record(string line)
        {
            Calls.Add(line);
            Debug.Log("Firebase Analytics: " + line);
        }
    }

    public class Parameter
    {
        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public string Name { get; private set; }
        public object Value { get; private set; }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }
}
