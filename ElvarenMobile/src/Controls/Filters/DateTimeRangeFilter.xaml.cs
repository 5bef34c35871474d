/*
 * Lets a user pick an open-ended date-time range with two pickers and keeps it in sync with a
 * bindable range object. A picker selection writes a formatted string into the range's Min or Max,
 * creating the range if none is bound. Assigning a new range parses those strings back into the
 * pickers. The title property sets the label text.
 */
using System;

using Elvaren.Mobile.Common;

using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Filters
{
	public partial class DateTimeRangeFilter : Grid
	{
        public static readonly BindableProperty RangeProperty = BindableProperty.Create(
            nameof(Range), typeof(OpenRange), typeof(DateTimeRangeFilter), null, BindingMode.TwoWay, null, OnRangeChanged);
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            nameof(Title), typeof(string), typeof(DateTimeRangeFilter), null, BindingMode.TwoWay, null, OnTitleChanged);

        public OpenRange Range
        {
            get { return (OpenRange)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); }
        }
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public DateTimeRangeFilter()
		{
			this.InitializeComponent();
            // Handlers are attached after InitializeComponent because the named pickers exist only
            // once the XAML has loaded.
            this.minDateTime.DateTimeSelected += this.OnMinDateSelected;
            this.maxDateTime.DateTimeSelected += this.OnMaxDateSelected;
		}

		private void OnMinDateSelected(object sender, NullableDateChangedEventArgs e)
		{
			if(this.Range == null)
			{
				this.Range = new OpenRange();
			}

			// Only Min on the existing range changes, so OnRangeChanged does not run for this
			// edit. The text has no seconds, and a cleared picker stores null.
			this.Range.Min = e.NewDate.HasValue ? e.NewDate.Value.ToString("yyyy-MM-dd HH:mm") : null;
		}

		private void OnMaxDateSelected(object sender, NullableDateChangedEventArgs e)
		{
			if(this.Range == null)
			{
				this.Range = new OpenRange();
			}

			this.Range.Max = e.NewDate.HasValue ? e.NewDate.Value.ToString("yyyy-MM-dd HH:mm") : null;
		}

		private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var control = (DateTimeRangeFilter)bindable;
            var range = newValue as OpenRange;

            // A null range leaves both pickers showing their last values.
            if (range == null)
            {
                return;
            }
            
            var min = range.Min as string;
            // A bound that is not a string or fails to parse leaves its picker unchanged instead
            // of clearing it.
            if (min != null && DateTime.TryParse(min, out var minDate))
            {
                control.minDateTime.NullableDateTime = minDate;
            }

            var max = range.Max as string;
            if (max != null && DateTime.TryParse(max, out var maxDate))
            {
                control.maxDateTime.NullableDateTime = maxDate;
            }
		}
        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (DateTimeRangeFilter)bindable;
            var title = newValue as string;

            // A null title keeps the current label text.
            if (title == null)
            {
                return;
            }

            control.label.Text = title;
        }
    }
}
