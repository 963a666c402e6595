/*
 * Holds the settings of one installation run as mutable properties; device creation reads its
 * URLs, key, customer fields, ids and trigger list. CustomerFacing and IsMigration are computed
 * from other properties, not stored. The two setters parse strings with new Uri, which throws on
 * text that is not an absolute URI.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using LanlaLia.Services;
using LanlaLia.Utils;

namespace LanlaLia.Utils
{
    public class InstallationConfig
    {
        public bool MSI { get; set; }
        public Uri Url { get; set; }
        public Uri BrinefenApiUrl { get; set; }
        public string ApiKey { get; set; }
        public string Language { get; set; }
        public int StyleColor { get; set; }
        public string CustomerName { get; set; }
        public string CustomerPhone { get; set; }
        public string CompanyName { get; set; }
        public string CustomerEmail { get; set; }
        public bool MigrationMode { get; set; }
        public string InstallPath { get; set; }
        public bool PatchManagement { get; set; }
        public bool Monitoring { get; set; }
        public bool ConsoleMode { get; set; }
        public int? CustomerId { get; set; }

        public int? PolicyId { get; set; }

        public int? FolderId { get; set; }

        public bool NET462Installed { get; set; }

        public bool MAV { get; set; }

        public string EmsisoftKey { get; set; }

        public List<string> Triggers { get; set; }

        /// <summary>
        /// A null id compares false, as does zero, so only a positive CustomerId marks the install
        /// as customer-facing.
        /// </summary>
        public bool CustomerFacing => CustomerId > 0;

        public string IsMigration => MigrationMode ? " Migration" : "";

        public bool RebootAllowed { get; set; }

        /// <summary>
        /// Starts as a failed Result, so readers get this failure until a configuration is
        /// assigned.
        /// </summary>
        public Result<EmbeddedConfiguration> EmbeddedConfig { get; set; } = Result.Failure<EmbeddedConfiguration>("No configuration was passed.");

        public void SetUrlFromString(string value)
        {
            Url = new Uri(value);
        }
        
        public void SetBrinefenApiUrl(string value)
        {
            BrinefenApiUrl = new Uri(value);
        }
    }
}
