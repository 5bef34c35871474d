/*
 * Event data for a date or a time that may be null, so a picker can report a cleared value;
 * DatePickerComponent raises the date kind, with null when its text is emptied.
 */
using System;

namespace Elvaren.Mobile.Common
{
    public class NullableDateChangedEventArgs : EventArgs
    {
        public NullableDateChangedEventArgs(DateTime? newDate)
        {
            NewDate = newDate;
        }

        public DateTime? NewDate { get; }
    }

    public class NullableTimeChangedEventArgs : EventArgs
    {
        public NullableTimeChangedEventArgs(TimeSpan? newTime)
        {
            NewTime = newTime;
        }

        public TimeSpan? NewTime { get; }
    }
}
