/*
 * Custom DateTime format strings: US-style date-time and date-only forms, plus ISO-8601 forms.
 */
namespace Jalmetec.Contracts 
{
    public static class DateTimeFormats 
    {
        public static readonly string Default = "MM/dd/yyyy - hh:mm:ss tt";

        public static readonly string DefaultDate = "MM/dd/yyyy";

        /// <summary>
        /// Quoted separators stay literal under any culture, and K appends the UTC offset, Z, or
        /// nothing, depending on the value's kind.
        /// </summary>
        public static readonly string Iso8601 = "yyyy'-'MM'-'dd'T'HH':'mm':'ssK";

        /// <summary>Like ISO-8601 but with seven-digit fractional-second precision</summary>
        public static readonly string Roundtrip = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
    }
}
