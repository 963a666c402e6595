namespace ZenveVia.Common.Tools
{
    /// <summary>
    /// Stored under the ZenveVia key as migration_flag; a missing or unreadable value counts as
    /// NoMigration.
    /// </summary>
    public enum MigrationFlag
    {
        NoMigration
    }
}
