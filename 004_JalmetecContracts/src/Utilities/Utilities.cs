// ProcessInfo.cs and ServiceInfo.cs import this namespace; nothing in the repository uses a type from it.
namespace Jalmetec.Contracts.Utilities
{
}
