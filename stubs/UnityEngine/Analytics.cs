// Stand-in for Unity Analytics: prints each custom event it is given.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName;
            if (eventData != null)
                foreach (KeyValuePair<string, object> pair in eventData) line += " " + pair.Key + "=" + pair.Value;
            Debug.Log("[Analytics] " + line);
            // Always Ok here, whereas Unity also returns failure results such as
            // AnalyticsDisabled.
            return AnalyticsResult.Ok;
        }
    }
}
