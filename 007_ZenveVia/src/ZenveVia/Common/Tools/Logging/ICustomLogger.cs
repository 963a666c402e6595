/*
 * Logs informational messages and errors, the latter optionally with an exception.
 */
using System;

namespace ZenveVia.Common.Tools.Logging
{
	public interface ICustomLogger
	{
		void Information(string message);
		void Error(string message);
		void Error(Exception exception, string message);
	}
}
