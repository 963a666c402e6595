/*
 * Serializable settings for running a hidden process, marked with DataContract so all seven
 * properties are data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZenveVia.Common.Tools
{
    [DataContract]
    public class ExecuteHiddenAppInfo
    {
        [DataMember] public string FilePath { get; set; }
        [DataMember] public string Arguments { get; set; }
        [DataMember] public string WorkingDirectory { get; set; }
        [DataMember] public Dictionary<string, string> Environment { get; set; }
        [DataMember] public TimeSpan Timeout { get; set; }
        [DataMember] public bool IncludeErrorToOutput { get; set; }
        [DataMember] public int? OutputSizeLimit { get; set; }

        /// <summary>
        /// Only FilePath is set here. The others keep their defaults: Timeout zero,
        /// IncludeErrorToOutput false, and Environment, WorkingDirectory and OutputSizeLimit null.
        /// </summary>
        public ExecuteHiddenAppInfo(string filePath)
        {
            FilePath = filePath;
        }
    }
}
