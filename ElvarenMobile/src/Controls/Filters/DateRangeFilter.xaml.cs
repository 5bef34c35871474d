/*
 * A Grid control that edits a date range stored as an OpenRange of two strings, using two date
 * pickers and a title label. Picking a date writes it into Range.Min or Range.Max, formatted with
 * that picker's DateFormat, and creates the range first if none is set. Setting Range from outside
 * parses its strings back into the pickers.
 */
using Elvaren.Mobile.Common;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateRangeFilter : Grid
    {
        /// <summary>
        /// Two-way, so a range created here by a picker flows back to the bound source.
        /// </summary>
        public static readonly BindableProperty RangeProperty = BindableProperty.Create("Range", typeof(OpenRange), typeof(DateRangeFilter), null, BindingMode.TwoWay, null, OnRangeChanged);
        public OpenRange Range
        {
            get { return (OpenRange)GetValue(RangeProperty); }
            set { SetValue(RangeProperty, value); } 
        }

        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(DateRangeFilter), null, BindingMode.TwoWay, null, OnTitleChanged);
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public DateRangeFilter()
        {
            InitializeComponent();
            minDate.DateSelected += OnMinDateSelected;
            maxDate.DateSelected += OnMaxDateSelected;
        }

        private void OnMinDateSelected(object sender, NullableDateChangedEventArgs e)
        {
            if (Range == null)
            {
                // Assigning a new range raises OnRangeChanged, which finds both ends null and
                // leaves the pickers unchanged.
                Range = new OpenRange();
            }
            // A cleared picker, where NewDate is null, sets Min to null rather than to an empty
            // string.
            Range.Min = e.NewDate?.ToString(minDate.DateFormat);
        }
        
        private void OnMaxDateSelected(object sender, NullableDateChangedEventArgs e)
        {
            if (Range == null)
            {
                Range = new OpenRange();
            }
            Range.Max = e.NewDate?.ToString(maxDate.DateFormat);
        }

        private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var filter = (DateRangeFilter)bindable;
            // A null range leaves the pickers showing whatever dates they already had.
            if (!(newValue is OpenRange range))
            {
                return;
            }
            // An end that DateTime.TryParse cannot read is skipped, so that picker keeps its
            // current date.
            if (range.Min is string min && DateTime.TryParse(min, out var minDateTime))
            {
                filter.minDate.Date = minDateTime;
            }
            if (range.Max is string max && DateTime.TryParse(max, out var maxDateTime))
            {
                filter.maxDate.Date = maxDateTime;
            }
        }

        private static void OnTitleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var filter = (DateRangeFilter)bindable;
            // Setting Title to null keeps the label's previous text.
            if (!(newValue is string title))
            {
                return;
            }
            filter.label.Text = title;
        }

    }
}
