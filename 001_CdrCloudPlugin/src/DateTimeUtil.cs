/*
 * Converts times to milliseconds since the Unix epoch in UTC, either for the current moment or for
 * any given DateTime.
 */
using System;

namespace CdrCloudPlugin
{
    public class DateTimeUtil
    {
        private static readonly DateTime unixTimeStampStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long CurrentTimeMillis()
        {
            return ToMilliseconds(DateTime.Now);
        }

        public static long ToMilliseconds(DateTime date)
        {
            // Unspecified-kind dates are treated as local time, and the cast drops any
            // sub-millisecond fraction.
            return (long)(date.ToUniversalTime() - unixTimeStampStart).TotalMilliseconds;
        }
    }
}
