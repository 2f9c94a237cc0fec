// Plain stand-in for the Flurry analytics plugin (namespace FlurryAnalytics).
// Each call is logged as one line; nothing is sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FlurryAnalytics
{
    /// <summary>Result of LogEvent. Only Recorded is ever returned here.</summary>
    public enum EventRecordStatus
    {
        Recorded
    }

    /// <summary>Analytics session that only logs.</summary>
    public class Flurry
    {
        private static Flurry instance;

        public static Flurry Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Flurry();
                }
                return instance;
            }
        }

        public void StartSession(string iOSApiKey, string androidApiKey)
        {
            Debug.Log("[Flurry] StartSession iOS=" + iOSApiKey + " android=" + androidApiKey);
        }

        public void LogUserID(string userId)
        {
            Debug.Log("[Flurry] LogUserID " + userId);
        }

        public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            string data = parameters == null
                ? ""
                : string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value));
            Debug.Log("[Flurry] LogEvent " + eventName + " {" + data + "}");
            return EventRecordStatus.Recorded;
        }
    }

    /// <summary>Android side of the plugin: only the log switch.</summary>
    public static class FlurryAndroid
    {
        public static void SetLogEnabled(bool isEnabled)
        {
            Debug.Log("[Flurry] FlurryAndroid.SetLogEnabled " + isEnabled);
        }
    }

    /// <summary>iOS side of the plugin: only the log switch.</summary>
    public static class FlurryIOS
    {
        public static void SetDebugLogEnabled(bool value)
        {
            Debug.Log("[Flurry] FlurryIOS.SetDebugLogEnabled " + value);
        }
    }
}
