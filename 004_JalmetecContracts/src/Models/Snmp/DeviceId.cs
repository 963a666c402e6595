/*
 * Wraps a ulong device id; a plain ulong converts to it implicitly.
 */
namespace Jalmetec.Contracts.Models.Snmp {
  public readonly struct DeviceId {
    public ulong Value { get; }
    public DeviceId(ulong value) { Value = value; }
    public static implicit operator DeviceId(ulong value) => new DeviceId(value);
  }
}
