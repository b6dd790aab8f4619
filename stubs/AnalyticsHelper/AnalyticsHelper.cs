// Stand-in for the analytics service client (AnalyticsHelper), which is not available as a package.
// It keeps the calls the program makes and sends nothing anywhere.
using System;

namespace AnalyticsHelper
{
    /// <summary>
    /// Analytics calls of the program; each one is accepted and dropped.
    /// </summary>
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Records an event; the stand-in sends nothing.
        /// </summary>
        public static void TrackEvent(string category, string action, string label)
        {
        }

        /// <summary>
        /// Records a page view; the stand-in sends nothing.
        /// </summary>
        public static void TrackPage(string category, string page, string label)
        {
        }

        /// <summary>
        /// Records a crash; the stand-in sends nothing.
        /// </summary>
        public static void TrackCrash(Exception exception)
        {
        }
    }
}
