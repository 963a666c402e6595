/*
 * Runs an action at most once per interval and drops calls that arrive too soon instead of
 * delaying them.
 */
using System;
using System.Diagnostics;

namespace Jalmetec.Tools
{
	public class Throttler
	{
		private readonly int          _milliseconds;
		private          Stopwatch    _lastRun;

		public Throttler(int milliseconds)
		{
			_milliseconds = milliseconds;
		}

		public Throttler(TimeSpan timeSpan)
			=> _milliseconds = (int)timeSpan.TotalMilliseconds;

		public void Throttle(Action action)
		{
			if (_lastRun == null)
			{
				_lastRun = new Stopwatch();
				_lastRun.Start();

				action.Invoke();
				return;
			}

			var elapsedMilliseconds = _lastRun.ElapsedMilliseconds;
			// Example at 1000 ms: a call at 0 runs, one at 400 is dropped without resetting the
			// clock, and one at 1000 runs and restarts it.
			if (elapsedMilliseconds < _milliseconds)
			{
				return;
			}

			_lastRun.Restart();
			action.Invoke();
		}
	}
}
