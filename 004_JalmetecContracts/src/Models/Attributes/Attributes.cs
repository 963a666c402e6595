// SnmpSettings.cs and SnmpDeviceSpecification.cs import this namespace; their [Encrypted] is
// Jalmetec.Contracts.EncryptedAttribute, and nothing in the repository uses a type from it.
namespace Jalmetec.Contracts.Models.Attributes
{
}
