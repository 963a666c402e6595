namespace Jalmetec.Service.Services.Snmp
{
    using System.Threading.Tasks;

    /// <summary>
    /// Start and Stop are awaited by callers, so shutdown work should finish before the returned
    /// task completes.
    /// </summary>
    public interface IService
    {
        /// <summary>
        /// Start the SNMP server.
        /// </summary>
        /// <returns>An awaitable Task.</returns>
        Task Start();

        /// <summary>
        /// Stop the SNMP server.
        /// </summary>
        /// <returns>An awaitable Task.</returns>
        Task Stop();
    }
}
