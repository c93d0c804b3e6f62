// Stand-in for the GameAnalytics SDK: design events are kept and printed instead of sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            Events.Add(eventName + "=" + eventValue);
            Debug.Log("[analytics] " + eventName + " " + eventValue);
        }
    }
}
