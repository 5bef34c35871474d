/*
 * Keeps a two-way bound OpenRange in step with two time pickers. Picking a start or end time
 * writes Min or Max into the range, creating a range if none is bound. Assigning a new range
 * copies its parseable string bounds back into the pickers.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRangeFilter : Grid
    {
        public static readonly BindableProperty RangeProperty = BindableProperty.Create(
            nameof(Range),
            typeof(OpenRange),
            typeof(TimeRangeFilter),
            null,
            BindingMode.TwoWay,
            propertyChanged: OnRangeChanged);

        public OpenRange Range
        {
            get => (OpenRange)GetValue(RangeProperty);
            set => SetValue(RangeProperty, value);
        }

        public TimeRangeFilter()
        {
            InitializeComponent();

            // The pickers exist only after InitializeComponent, so the handlers are attached here.
            minTime.TimeSelected += OnMinTimeSelected;
            maxTime.TimeSelected += OnMaxTimeSelected;
        }

        private void OnMinTimeSelected(object sender, NullableTimeChangedEventArgs e)
        {
            // Assigning a new range raises OnRangeChanged before Min is written. Changing Min
            // afterwards does not raise it again, because Range still holds the same object.
            if (Range == null) Range = new OpenRange();
            Range.Min = e.NewTime;
        }

        private void OnMaxTimeSelected(object sender, NullableTimeChangedEventArgs e)
        {
            if (Range == null) Range = new OpenRange();
            Range.Max = e.NewTime;
        }

        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (TimeRangeFilter)bindable;

            // A null range leaves both pickers showing their previous times.
            if (!(newValue is OpenRange range))
            {
                return;
            }

            // Only string bounds are parsed. For example, "08:30" sets the picker to 8 hours 30
            // minutes, while other values leave the picker unchanged.
            if (range.Min is string startTime && TimeSpan.TryParse(startTime, out var start))
            {
                view.minTime.Time = start;
            }

            if (range.Max is string endTime && TimeSpan.TryParse(endTime, out var end))
            {
                view.maxTime.Time = end;
            }
        }
    }
}
