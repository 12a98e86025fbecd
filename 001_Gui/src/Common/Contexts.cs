/*
 * Two Context implementations: VoidContext answers any key with an empty string, and
 * TimeSpanContext answers time_span.* keys from a stored TimeSpan. Both return at once when result
 * is already true, so in a combined resolver the first context to answer wins, and a later
 * VoidContext turns any key still unanswered into an empty string.
 */
using System;
using UnityEngine;

namespace Common
{
    // ====================

    public class VoidContext : Context
    {
        public override void resolve(string key, ref string value, ref bool result)
        {
            if (result)
                return;

            value = string.Empty;
            result = true;
        }
    }

    // ====================

    public class TimeSpanContext : Context
    {
        public TimeSpanContext(TimeSpan time)
        {
            _timeSpan = time;
        }

        public TimeSpanContext(int seconds)
        {
            _timeSpan = TimeSpan.FromSeconds(seconds);
        }

        public override void resolve(string key, ref string value, ref bool result)
        {
            if (result)
                return;

            // Unknown keys leave value and result untouched, so the next context in the chain can
            // try them.
            switch (key)
            {
                // Chooses a template by the largest whole unit and formats it with this same
                // context, which then answers the time_span keys inside it; 90 minutes has
                // TotalHours 1.5 and picks "time_span.hh_mm", and under one second gives an empty
                // string.
                case "time_span.auto_format":
                    if (_timeSpan.TotalDays >= 1)
                    {
                        value = TextManager.Singleton.ParseAndFormat(
                            "time_span.d_hh", this);

                        result = true;
                    }
                    else if (_timeSpan.TotalHours >= 1)
                    {
                        value = TextManager.Singleton.ParseAndFormat(
                            "time_span.hh_mm", this);

                        result = true;
                    }
                    else if (_timeSpan.TotalMinutes >= 1)
                    {
                        value = TextManager.Singleton.ParseAndFormat(
                            "time_span.mm_ss", this);

                        result = true;
                    }
                    else if (_timeSpan.TotalSeconds >= 1)
                    {
                        value = TextManager.Singleton.ParseAndFormat(
                            "time_span.ss", this);

                        result = true;
                    }
                    else
                    {
                        value = string.Empty;
                        result = true;
                    }
                    break;
                // These keys use components, not totals: 1 day 3 hours gives d = 1 and h = 3, and
                // hh pads that to "03".
                case "time_span.d":
                    value = _timeSpan.Days.ToString();
                    result = true;
                    break;
                case "time_span.h":
                    value = _timeSpan.Hours.ToString();
                    result = true;
                    break;
                case "time_span.hh":
                    value = _timeSpan.Hours.ToString("00");
                    result = true;
                    break;
                case "time_span.mm":
                    value = _timeSpan.Minutes.ToString("00");
                    result = true;
                    break;
                case "time_span.mmm":
                    // TotalMinutes is a double, so 90 seconds gives "1.5", not a padded whole
                    // number.
                    value = _timeSpan.TotalMinutes.ToString();
                    result = true;
                    break;
                case "time_span.ss":
                    value = _timeSpan.Seconds.ToString("00");
                    result = true;
                    break;
            }
        }

        private TimeSpan _timeSpan = TimeSpan.Zero;
    }
}
