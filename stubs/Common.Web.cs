// Stand-in for the analytics service of the larger program's Common.Web library, which isn't
// public: it writes each event to System.Diagnostics.Trace and sends nothing.
using System.Diagnostics;

namespace Common.Web.Helpers
{
    public enum AnalyticsEventsEnum
    {
        CloseUISearch
    }

    public static class Analytics
    {
        public static void Send(AnalyticsEventsEnum analyticsEvent, string category)
        {
            Trace.WriteLine($"{category}: {analyticsEvent}", nameof(Analytics));
        }
    }
}
