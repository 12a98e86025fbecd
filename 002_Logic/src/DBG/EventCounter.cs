/*
 * Entry points for counting named events. Calls to Inc, Dec and Nullify are removed by the
 * compiler unless DBG_STUFF is defined, and DumpStatistics returns an empty string.
 */
using System;
using System.Diagnostics;

namespace DBG
{
    public class EventCounter
    {
        [Conditional("DBG_STUFF")]
        public static void Inc(string sEventName, Delegate callback)
        {
        }

        [Conditional("DBG_STUFF")]
        public static void Dec(string sEventName, Delegate callback)
        {
        }

        [Conditional("DBG_STUFF")]
        public static void Nullify(string sEventName)
        {
        }

        public static string DumpStatistics()
        {
            string s = string.Empty;
            return s;
        }
    }
}
