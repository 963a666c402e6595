/*
 * Appends timestamped lines to a single log file, each with the level, the entry assembly version
 * and the thread id. Registered strings are replaced with masked forms before writing. Writes are
 * serialised by a lock on this instance. A failed write is swallowed, and error entries then go to
 * the Windows Application event log instead. Mask adds strings and returns the logger for
 * chaining. A null file path turns all logging off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace ZenveVia.Common.Tools.Logging
{
	public class SimpleCustomLogger : ICustomLogger
	{
		private readonly object sync = new object();

		private readonly string filePath;

		private readonly string version;

		private readonly Dictionary<string, string> _toMask;

		public SimpleCustomLogger(string filePath)
		{
			this.filePath = filePath;
			version = GetEntryAssembly().GetName().Version.ToString(3);
			_toMask = new Dictionary<string, string>();
		}

		public static string GetProductName() => Path.GetFileName(GetEntryAssembly().Location)
			.Split(new[] {'.'})
			.FirstOrDefault();

		public SimpleCustomLogger Mask(string pattern, int keepChars)
		{
			// Dictionary.Add throws on a pattern registered twice. With 4, "secret12" is stored as
			// "se****12".
			_toMask.Add(pattern, pattern.Mask(keepChars));
			return this;
		}

		public void Information(string message)
		{
			WriteTextToFile(false, "INF", message);
		}

		public void Error(string message)
		{
			WriteTextToFile(true, "ERR", message);
		}

		public void Error(Exception exception, string message)
		{
			WriteTextToFile(true, "ERR", message, exception);
		}

		private void WriteTextToFile(bool isError, string level, string message, Exception exception = null)
		{
			if (filePath == null)
			{
				return;
			}

			// Local time with its UTC offset, formatted with the invariant culture so the layout
			// does not depend on machine settings.
			var timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff zzz", CultureInfo.InvariantCulture);
			var threadId = Thread.CurrentThread.ManagedThreadId;
			var textToFile = exception == null
				? string.Format("{0} [{1}] v{2} ({3}) {4}\r\n", timestamp, level, version, threadId, message)
				: string.Format("{0} [{1}] v{2} ({3}) {4}\r\n{5}\r\n", timestamp, level, version, threadId, message,
					exception);

			// Masking covers the whole entry, including the exception text.
			textToFile = Mask(textToFile);

			try
			{
				lock (sync)
				{
					File.AppendAllText(filePath, textToFile);
				}
			}
			catch (Exception)
			{
				if (isError)
				{
					// Information entries that fail to write are lost; only error entries get this
					// fallback.
					WriteToEventLog(textToFile);
				}

				// ignored
			}
		}

		private void WriteToEventLog(string text)
		{
			try
			{
				using (var eventLog = new EventLog("Application"))
				{
					eventLog.Source = "Application";
					// Event id 101, category 1. A failure here is also ignored, so the entry can
					// be lost entirely.
					eventLog.WriteEntry(text, EventLogEntryType.Error, 101, 1);
				}
			}
			catch
			{
				// ignored
			}
		}

		private string Mask(string text)
		{
			foreach (var keyValuePair in _toMask)
			{
				// string.Replace is ordinal and case-sensitive, so only exact matches of a
				// registered string are masked.
				text = text.Replace(keyValuePair.Key, keyValuePair.Value);
			}

			return text;
		}

		/// <summary>
		/// Assembly.GetEntryAssembly returns null when there is no managed entry point, so the
		/// executing assembly is used then.
		/// </summary>
		private static Assembly GetEntryAssembly() => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
	}
}
