/*
 * Declares one operation that takes an array of PingCheck items.
 */
using Jalmetec.Contracts.Models;

namespace Jalmetec.Service.Services.PingChecker
{
    public interface IPingCheckerService
    {
        void DoChecks(PingCheck[] newPingChecks);
    }
}
