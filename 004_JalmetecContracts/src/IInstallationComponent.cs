/*
 * Async install and uninstall contract; each returns a success-or-failure Result.
 */
using System.Threading.Tasks;

namespace Jalmetec.Contracts
{
    using CSharpFunctionalExtensions;

    public interface IInstallationComponent
    {
        Task<Result> Install();
        Task<Result> Uninstall();
    }
}
