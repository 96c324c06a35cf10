using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Analytics events, written to the log.
    /// </summary>
    public static class TallenorFlurry
    {
        public static void LogEvent(string eventName)
        {
            Debug.Log("[Flurry] " + eventName);
        }

        public static void LogEvent(string eventName, string key, object value)
        {
            Debug.Log("[Flurry] " + eventName + " {" + key + ": " + value + "}");
        }

        public static void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            Debug.Log("[Flurry] " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
        }
    }
}
