/*
 * Runs an executable hidden, either waiting for it to finish or just starting it. Parameters are
 * joined into one argument string. Work is delegated to ProcessUtils and outcomes are wrapped in
 * Result types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public class ExeRunner : IExeRunner
    {
        /// <summary>
        /// Both success and failure carry the collected output entries. IsCompletedCorrectly alone
        /// decides which side is returned.
        /// </summary>
        public Result<List<ProcessOutputEntry>, List<ProcessOutputEntry>> Run(string exePath, IEnumerable<string> parameters, TimeSpan timeout)
        {
            // Parameters are joined with single spaces exactly as given; no quoting is added.
            var args = string.Join(" ", parameters);  
            var result =  ProcessUtils.ExecuteHiddenApp(new ExecuteHiddenAppInfo(exePath)
            {
                FilePath = exePath,
                Arguments = args,
                Timeout = timeout,
                OutputSizeLimit = 0
            });
            if (result.IsCompletedCorrectly)
            {
                return Result.Success<List<ProcessOutputEntry>, List<ProcessOutputEntry>>(result.Output.Entries);
            }
            else
            {
                return Result.Failure<List<ProcessOutputEntry>, List<ProcessOutputEntry>>(result.Output.Entries);
            }
        }
        
        /// <summary>
        /// Exceptions thrown while starting become a failed Result. The working directory argument
        /// is passed as null.
        /// </summary>
        public Result<Process> Start(string exePath, IEnumerable<string> parameters)
        {
            return Result.Try(() =>
            {
                var args = string.Join(" ", parameters);  
                return ProcessUtils.StartHiddenApp(exePath, args, null);
            });
        }
    }
}
