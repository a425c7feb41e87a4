/*
 * Formats DateTime values for display: a date-and-time string, midnight of the same day, and a
 * relative "how long" text. HowLongAgoAsString and ElapsedTimeSinceAsString share
 * ToStringTimeFromInternal and differ only in whether the "ago" or the plain resource wording is
 * chosen. Elapsed time is measured against DateTime.Now, the local clock.
 */
using System;
using Obrotro.Console.Common.Properties;

namespace Obrotro.Console.Common
{
    public static class DateTimeExtensions
    {
        /// <summary>
        ///     date time as string, nuff said.
        /// </summary>
        public static string AsString(this DateTime dateTime)
        {
            // Both parts use the current culture's short date and long time patterns.
            return dateTime.ToShortDateString() + " : " + dateTime.ToLongTimeString();
        }

        /// <summary>
        ///     Returns the date and time at midnight of the specified day.
        /// </summary>
        /// <param name="input">Original date and time to get the start of day for.</param>
        /// <returns>Original date and time, but with time set to midnight.</returns>
        public static DateTime StartOfDay(this DateTime input)
        {
            // Keeps the Kind, so a UTC or local value stays the same kind after the time is cut to
            // midnight.
            return new DateTime(input.Year, input.Month, input.Day, 0, 0, 0, input.Kind);
        }

        public static string HowLongAgoAsString(this DateTime time)
        {
            return ToStringTimeFromInternal(time, true);
        }

        public static string ElapsedTimeSinceAsString(this DateTime time)
        {
            return ToStringTimeFromInternal(time, false);
        }

        private static string ToStringTimeFromInternal(DateTime time, bool ago)
        {
            TimeSpan elapsed;
            // A time in the future counts as zero elapsed, so it shows as 0 minutes rather than a
            // negative span.
            if (time > DateTime.Now)
            {
                elapsed = new TimeSpan(0, 0, 0);
            }
            else
            {
                elapsed = DateTime.Now - time;
            }

            // Picks the largest whole unit: under an hour shows minutes, under a day hours, under
            // a week days. For example 3 h 40 min gives Hours = 3 and the plural hour text, while
            // 59 seconds gives Minutes = 0 and the plural minute text.
            if (elapsed.Days < 1)
            {
                if (elapsed.Hours < 1)
                {
                    // Only a count of exactly 1 selects the singular resource; 0 and every other
                    // count use the plural one.
                    return elapsed.Minutes == 1
                               ? ago
                                     ? CommonResources.BrokersResultsPane_TimeAgo_DenominationMinute(elapsed.Minutes)
                                     : CommonResources.BrokersResultsPane_Time_DenominationMinute(elapsed.Minutes)
                               : ago
                                     ? CommonResources.BrokersResultsPane_TimeAgo_DenominationMinutes(elapsed.Minutes)
                                     : CommonResources.BrokersResultsPane_Time_DenominationMinutes(elapsed.Minutes);
                }

                return elapsed.Hours == 1
                           ? ago
                                 ? CommonResources.BrokersResultsPane_TimeAgo_DenominationHour(elapsed.Hours)
                                 : CommonResources.BrokersResultsPane_Time_DenominationHour(elapsed.Hours)
                           : ago
                                 ? CommonResources.BrokersResultsPane_TimeAgo_DenominationHours(elapsed.Hours)
                                 : CommonResources.BrokersResultsPane_Time_DenominationHours(elapsed.Hours);
            }

            if(elapsed.Days < 7)
            {
                return elapsed.Days == 1
                    ? ago ? CommonResources.BrokersResultsPane_TimeAgo_DenominationDay(elapsed.Days) 
                    : CommonResources.BrokersResultsPane_Time_DenominationDay(elapsed.Days)
                    : ago 
                    ? CommonResources.BrokersResultsPane_TimeAgo_DenominationDays(elapsed.Days) 
                    : CommonResources.BrokersResultsPane_Time_DenominationDays(elapsed.Days);

            }
            // Seven days or more shows the date itself in the current culture's short format, with
            // no "ago" wording.
            return time.ToShortDateString();
        }
    }
}
