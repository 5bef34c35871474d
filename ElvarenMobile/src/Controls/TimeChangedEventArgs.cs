/*
 * Carries a time value for an event, fixed once at construction.
 */
using System;

namespace Elvaren.Mobile.Controls
{
	public class TimeChangedEventArgs : EventArgs
	{
		public TimeSpan NewTime { get; }

		public TimeChangedEventArgs(TimeSpan newTime)
		{
			NewTime = newTime;
		}
	}
}
