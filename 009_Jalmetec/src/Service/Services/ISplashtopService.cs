/*
 * Empty interface that SplashtopService implements; it declares no members.
 */
using CSharpFunctionalExtensions;

namespace Jalmetec.Service.Services
{
    public interface ISplashtopService
    {
    }
}
