using System;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// One day's file of a log: the date it covers and the suffix that tells the logs apart.
    /// </summary>
    public class LogNameWithPath
    {
        public DateTime Date { get; set; }

        public string LogSuffix { get; set; }
    }
}
