using System;

namespace TaasWebServiceClient
{
    public static class GenericHelper
    {
        /// <summary>
        /// The local time zone as its offset from UTC now, such as "+01:00" or "-05:00".
        /// </summary>
        public static string GetTimeZone()
        {
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
        }
    }
}
