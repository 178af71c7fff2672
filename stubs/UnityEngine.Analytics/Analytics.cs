// Stand-in for Unity Analytics (UnityEngine.Analytics): events are kept in a list, nothing is sent. Not the real library.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        // Host side: every custom event, in order.
        public static List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();
        static Analytics() => Host.OnReset += () => Events.Clear();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData) =>
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
    }
}
