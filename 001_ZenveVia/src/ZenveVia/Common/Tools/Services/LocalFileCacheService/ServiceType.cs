namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    /// <summary>
    /// Folder names under the cache root, passed as serviceFolder so each service keeps a separate
    /// cache.
    /// </summary>
    public static class ServiceType
    {
        /// <summary>
        /// Synchro main service type
        /// </summary>
        public static string BrinefenMain => "main";

        /// <summary>
        /// Overmind updater service type
        /// </summary>
        public static string Overmind => "overmind";
    }
}
