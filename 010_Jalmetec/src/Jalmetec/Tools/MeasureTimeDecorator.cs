/*
 * Runs a delegate under a Stopwatch and logs its elapsed milliseconds through Serilog, with the
 * Action overload routed through the generic one.
 */
using System;
using System.Diagnostics;

using Serilog;

namespace Jalmetec.Tools
{
	public static class MeasureTimeDecorator
	{
		public static T MeasureTime<T>(Func<T> func, string name = null)
		{
			var stopwatch = new Stopwatch();
			stopwatch.Start();
			// If this throws, nothing is logged.
			var result = func();
			stopwatch.Stop();
			Log.Information("{name} completed in {ms} ms", name ?? func.Method.Name, stopwatch.ElapsedMilliseconds);
			return result;
		}

		public static void MeasureTime(Action action, string name = null)
		{
			// The name is resolved here from the action, since the wrapper lambda's own method
			// name would otherwise be logged.
			MeasureTime<object>(() =>
			{
				action();
				return null;
			}, name ?? action.Method.Name);
		}
	}
}
