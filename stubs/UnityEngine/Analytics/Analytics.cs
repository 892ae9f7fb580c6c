// Stand-in for the engine's analytics (UnityEngine.Analytics): records and logs each event, sends nothing; not the real thing.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Every CustomEvent call in order, with a copy of its parameters; the host may read or clear it.
        public static readonly List<(string name, IDictionary<string, object> parameters)> CustomEvents = new List<(string, IDictionary<string, object>)>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var parameters = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            CustomEvents.Add((customEventName, parameters));
            Debug.Log("Analytics.CustomEvent " + customEventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}
