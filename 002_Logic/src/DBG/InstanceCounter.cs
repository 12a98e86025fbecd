/*
 * Instance-tracking entry points on an attribute type. Calls to Probe and FreezeStatistics compile
 * away unless DBG_STUFF is defined, and both dump methods return an empty string.
 */
using System;
using System.Diagnostics;

namespace DBG
{
    public class InstanceCounter : Attribute
    {
        [Conditional("DBG_STUFF")]
        public static void Probe(Object obj)
        {
        }
        public static string DumpStatistics(){
            string s = string.Empty;
            return s;
        }

        [Conditional("DBG_STUFF")]
        public static void FreezeStatistics()
        {
        }
        public static string DumpFreezedStatistics()
        {
            string s = string.Empty;
            return s;
        }
    }
} // namespace
