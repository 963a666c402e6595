/*
 * Holds optional retention settings; null settings mean retention is disabled and no policies are
 * created.
 */
using System.Collections.Generic;
using Serilog;

namespace ZenveVia.Common.Tools.Services.LocalFileCacheService
{
    public class RetentionPolicyExecutor : IRetentionPolicyExecutor
    {
        private readonly RetentionSettings _settings;

        public RetentionPolicyExecutor(
            RetentionSettings retentionSettings = null)
        {
            _settings = retentionSettings;
        }

        /// <summary>
        /// Example: settings with RetentionEnable false turn off expiry checks in FileCacheService,
        /// even though the policies are still created.
        /// </summary>
        public bool RetentionEnable => _settings != null && _settings.RetentionEnable;

        public RetentionSettings RetentionSettings => _settings;

        public List<RetentionPolicyBase> GetRetentionPolicies()
        {
            var policies = new List<RetentionPolicyBase>();

            // Set up retention policies from configuration
            if (_settings == null)
            {
                Log.Warning("RetentionSettings is null");
            }
            else
            {
                // Order matters: CleanupCache prunes the list after each policy, so the count and
                // size limits apply only to files that survived the extension, partner and expiry
                // checks.
                policies.AddRange(new RetentionPolicyBase[]
                {
                new InvalidExtensionsPolicy(_settings),
                new MissingFilePolicy(_settings),
                new ExpiredFilesPolicy(_settings),
                new MaxFileCountPolicy(_settings),
                new MaxCacheSizePolicy(_settings)
                });
            }

            return policies;
        }
    }
}
