// Stand-in for the analytics SDKs: Unity Analytics (UnityEngine.Analytics) and Adjust (com.adjust.sdk).
// Events are recorded in Stubs.Plugins.Events and logged; nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string data = eventData == null ? "" : string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value));
            Stubs.Plugins.Record("Analytics " + customEventName + " " + data);
        }
    }
}

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string token;
        internal string revenue = "";

        public AdjustEvent(string eventToken) { token = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = " revenue=" + amount + " " + currency; }
    }

    public static class Adjust
    {
        public static void trackEvent(AdjustEvent adjustEvent) => Stubs.Plugins.Record("Adjust " + adjustEvent.token + adjustEvent.revenue);
    }
}
