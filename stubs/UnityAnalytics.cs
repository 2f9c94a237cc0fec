// Plain stand-in for the Unity engine's analytics service (UnityEngine.Analytics).
// Each custom event is logged as one line; nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>Result of an analytics call. Only Ok is ever returned here.</summary>
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>Logs custom events instead of sending them.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null
                ? ""
                : string.Join(", ", eventData.Select(kv => kv.Key + "=" + (kv.Value == null ? "null" : kv.Value.ToString())));
            Debug.Log("[Analytics] CustomEvent " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}
