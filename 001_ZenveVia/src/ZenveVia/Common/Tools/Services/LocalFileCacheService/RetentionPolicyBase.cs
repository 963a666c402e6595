/*
 * Base for cache retention rules: each policy gets files ordered by access time and appends the
 * ones it chooses to filesToDelete, using the settings given at construction.
 */
using System.Collections.Generic;
using System.IO;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public abstract class RetentionPolicyBase
    {
        protected readonly RetentionSettings _settings;

        protected RetentionPolicyBase(RetentionSettings settings)
        {
            _settings = settings;
        }

        public abstract void ApplyRetention(List<FileInfo> files, List<FileInfo> filesToDelete);
    }
}
