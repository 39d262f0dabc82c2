using System;
using System.IO;

namespace BelsaRel.Tools
{ 
    /// <summary>
    /// Provides support for data conversion
    /// </summary>
    public static class Conversion
    {
        /// <summary>
        /// Convert true/false/yes/no to bool
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ToBool(string value)
        {
            // ToLower uses the current culture, so "TRUE" and "Yes" are accepted; null throws
            // before any check, and empty or other text reaches the ArgumentException.
            string lowerCaseValue = value.ToLower();
            if (lowerCaseValue == "true" || lowerCaseValue == "yes")
                return true;
            else if (lowerCaseValue == "false" || lowerCaseValue == "no")
                return false;
            else
                throw new ArgumentException(string.Format("{0} is not true/false or yes/no", value));
        }

        /// <summary>
        /// Convert text to a memory stream
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static MemoryStream ToMemoryStream(string text)
        {
            MemoryStream stream = new MemoryStream();
            // The writer is not disposed because disposing a StreamWriter also closes the stream
            // being returned; text is written as UTF-8.
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(text);
            writer.Flush();
            stream.Position = 0;        // Rewind ready for reading
            return stream;
        }

        /// <summary>
        /// Convert a literal text string to a positive integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int ToPositiveInteger(string value)
        {
            int integer;
            // Zero and negative numbers are rejected along with non-numeric, null and out-of-range
            // text.
            if (int.TryParse(value, out integer) && integer > 0)
                return integer;

            throw new ArgumentException(string.Format("{0} is not a positive integer", value));
        }

        /// <summary>
        /// Convert DateTime to a string using ISO 8601 (i.e. international standard) format
        /// </summary>
        /// <param name="value"></param>
        public static string ToInternationalDateFormat(DateTime value)
        {
            // DateTime.MinValue is treated as no date and yields null rather than text.
            if (value == DateTime.MinValue)
                return null;

            // HH is the 24-hour clock; no time zone or offset is written.
            string format = "yyyy-MM-dd HH:mm:ss";     // ISO 8601 format
            return value.ToString(format);
        }
    }
}
