using System.Collections.Generic;
using CSharpFunctionalExtensions;
using ZenveVia.Common.Tools.PersistentWebCall;

namespace ZenveVia.Common.Tools
{
    public interface IBrinefenRegistryServiceBase
    {
        Result<string> TryGetProductValue(string name);
        void SetProductValue(string name, string value);
        Result<string> GetComputerUuid();
        Result SetComputerUuid(string computerUuid);
        Result<string> GetUuid();
        Result SetUuid(string uuid);
        Result<MigrationFlag> GetMigrationFlag();
        Result SetMigrationFlag(MigrationFlag migrationFlag);
        Result<IEnumerable<WebCall>> GetPersistedWebCalls();
        Result PersistWebCall(WebCall webCall);
        Result RemoveWebCall(WebCall webCall);
    }
}
