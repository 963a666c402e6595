using System;
using System.Collections.Generic;
using System.Diagnostics;
using CSharpFunctionalExtensions;

namespace ZenveVia.Common.Tools
{
    public interface IExeRunner
    {
        Result<List<ProcessOutputEntry>, List<ProcessOutputEntry>> Run(string exePath, IEnumerable<string> parameters, TimeSpan timeout);
        Result<Process> Start(string exePath, IEnumerable<string> parameters);
    }
}
