/*
 * Writes analytics events to the Unity log with a "[Flurry] " prefix. Timed events keep their
 * start time in a static dictionary between TimeStart and TimeEnd.
 */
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
        private static readonly Dictionary<string, float> s_TimedEvents = new Dictionary<string, float>();

        /// <summary>
        /// Starts timing the event; TimeEnd logs it with the seconds since.
        /// </summary>
        public static void TimeStart(string eventName)
        {
            // Starting the same event again overwrites its start time.
            s_TimedEvents[eventName] = Time.realtimeSinceStartup;
            LogEvent(eventName + " started");
        }

        public static void TimeEnd(string eventName)
        {
            float start;
            // A TimeEnd without a matching TimeStart logs nothing.
            if (s_TimedEvents.TryGetValue(eventName, out start))
            {
                s_TimedEvents.Remove(eventName);
                // For example, a start at 10.0 and an end at 12.5 log "name {duration: 2.5}".
                LogEvent(eventName, "duration", Time.realtimeSinceStartup - start);
            }
        }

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
            // Pairs are joined in the dictionary's enumeration order, for example "{a: 1, b: 2}".
            Debug.Log("[Flurry] " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}");
        }
    }
}
