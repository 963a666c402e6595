using System;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools;

namespace Jalmetec.Service.Services
{
    /// <summary>
    /// Registry state that the service and the installer share; every member reports failure
    /// through Result and does not throw.
    /// </summary>
    public interface IBrinefenRegistryService : IBrinefenRegistryServiceBase
    {
        Result<DateTime> GetEmsisoftLastScanDate();

        Result SetEmsisoftLastScanDate(DateTime date);

        Result<DateTime> GetEmsisoftLastReportUploadDate();

        Result SetEmsisoftLastReportUploadDate(DateTime date);
    }
}
