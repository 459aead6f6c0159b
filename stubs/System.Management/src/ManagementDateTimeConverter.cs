// Stand-in for System.Management (WMI) on Mono: DMTF datetime conversion.
using System.Globalization;

namespace System.Management
{
    public static class ManagementDateTimeConverter
    {
        /// <summary>
        /// Converts a DMTF datetime, yyyymmddHHMMSS.mmmmmmsUUU (UUU: minutes from UTC, s: + or -),
        /// to local time. Fields written as asterisks take their smallest value. A string of
        /// another shape throws ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ToDateTime(string dmtfDate)
        {
            if (dmtfDate == null || dmtfDate.Length != 25 || dmtfDate[14] != '.' || (dmtfDate[21] != '+' && dmtfDate[21] != '-'))
            {
                throw new ArgumentOutOfRangeException(nameof(dmtfDate));
            }
            int Field(int start, int length, int min)
            {
                var text = dmtfDate.Substring(start, length);
                if (text.Trim('*').Length == 0)
                {
                    return min;
                }
                return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var value)
                    ? value
                    : throw new ArgumentOutOfRangeException(nameof(dmtfDate));
            }
            var offset = Field(22, 3, 0) * (dmtfDate[21] == '-' ? -1 : 1);
            var time = new DateTime(Field(0, 4, 1), Field(4, 2, 1), Field(6, 2, 1), Field(8, 2, 0), Field(10, 2, 0), Field(12, 2, 0), DateTimeKind.Utc)
                .AddTicks(Field(15, 6, 0) * 10L)
                .AddMinutes(-offset);
            return time.ToLocalTime();
        }
    }

    /// <summary>
    /// A WMI failure: "Not found", "Invalid query", "Invalid namespace", "Not supported" and the
    /// like, said in the message.
    /// </summary>
    public class ManagementException : SystemException
    {
        public ManagementException(string message)
            : base(message)
        {
        }
    }
}
