/*
 * Reads the local system clock through an interface, and each property read returns a fresh value,
 * with Today's time part set to midnight.
 */
using System; 

namespace Jalmetec.Service.Utils
{
    public interface IDateTimeProvider
    {
        DateTime Today { get; }
        DateTime Now { get; }
    }

    public class DateTimeProvider : IDateTimeProvider
    {
        public DateTime Today => DateTime.Today;
        public DateTime Now => DateTime.Now;
    }
}
