namespace Jalmetec.Service.Services
{
    /// <summary>
    /// A Windows patch policy as stored in the registry, as JSON under its Id.
    /// </summary>
    public class WindowsPatchPolicy
    {
        public string Id { get; set; }
    }
}
