namespace Jalmetec.Contracts.Models
{
    public interface IWindowsDefenderScanOptions
    {
        MwdScanType ScanType { get; }
    }
}
