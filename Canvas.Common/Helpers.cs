namespace Canvas.Common
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Conversions of the sync service's XML and times.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Reads xml into a T by XmlSerializer.
        /// </summary>
        public static T ConvertXMLToObject<T>(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringReader reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// The UTC time of a Unix time in seconds (the time labels and the dispatch timer turn it
        /// into local time).
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(double timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
        }

        /// <summary>
        /// The UTC time of a Unix time in seconds written as text; empty text is the epoch.
        /// </summary>
        public static DateTime ConvertFromUnixTimestamp(string timestamp)
        {
            return ConvertFromUnixTimestamp(string.IsNullOrWhiteSpace(timestamp) ? 0 : double.Parse(timestamp, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The time from a UTC time, written in one of ci's patterns, until now.
        /// </summary>
        public static TimeSpan GetDurationFromNow(string timeString, CultureInfo ci)
        {
            return DateTime.UtcNow - DateTime.ParseExact(timeString, ci.DateTimeFormat.GetAllDateTimePatterns(), ci, DateTimeStyles.None);
        }

        /// <summary>
        /// The number of calendar days from a UTC time's local date until today.
        /// </summary>
        public static TimeSpan GetDurationInDays(string timeString, CultureInfo ci)
        {
            return DateTime.Today - DateTime.ParseExact(timeString, ci.DateTimeFormat.GetAllDateTimePatterns(), ci, DateTimeStyles.None).ToLocalTime().Date;
        }
    }
}
