/*
 * Keeps a time of day as text in the inherited entry and parses it as a TimeSpan with the
 * invariant culture. Time and GetComponentValue rebuild the text by adding the time to today's
 * date and formatting it with TimeFormat, so values read back come out in that pattern.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components
{
    /// <summary>
    /// A time of day typed or picked as text; the value is the time as text in TimeFormat.
    /// </summary>
    public class TimePickerComponent : EntryComponent
    {
        public static readonly BindableProperty TimeFormatProperty = BindableProperty.Create(nameof(TimeFormat), typeof(string), typeof(TimePickerComponent), "HH:mm");

        public string TimeFormat
        {
            get => (string)GetValue(TimeFormatProperty);
            set => SetValue(TimeFormatProperty, value);
        }

        public event EventHandler<NullableTimeChangedEventArgs> TimeSelected;

        public TimePickerComponent() : this(null, null)
        {
        }

        public TimePickerComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            TextChanged += (sender, e) =>
            {
                // Blank text succeeds with a null time, so clearing the field raises TimeSelected
                // with null; unparsable text raises nothing.
                if (TryParse(e.NewTextValue, out var time))
                {
                    TimeSelected?.Invoke(this, new NullableTimeChangedEventArgs(time));
                }
            };
        }

        public TimeSpan Time
        {
            // Blank or unparsable text reads as TimeSpan.Zero.
            get => TryParse(Text, out var time) && time.HasValue ? time.Value : TimeSpan.Zero;
            // A span of a day or more rolls into the next date and shows only its time, e.g. 25:00
            // shows as 01:00.
            set => Text = DateTime.Today.Add(value).ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        public override object GetComponentValue()
        {
            // Example: typed "9:5" parses as 09:05 and returns "09:05" with the default format.
            return TryParse(Text, out var time) && time.HasValue ? DateTime.Today.Add(time.Value).ToString(TimeFormat, CultureInfo.InvariantCulture) : null;
        }

        public override void SetComponentValue(object value)
        {
            // Text that is not a time is still shown, so IsValid reports it.
            if (value is TimeSpan time || TimeSpan.TryParse(value?.ToString(), CultureInfo.InvariantCulture, out time))
            {
                Time = time;
            }
            else
            {
                Text = value?.ToString();
            }
        }

        protected override bool IsValid()
        {
            return TryParse(Text, out _);
        }

        private static bool TryParse(string text, out TimeSpan? time)
        {
            time = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var value))
            {
                time = value;
                return true;
            }

            return false;
        }
    }
}
