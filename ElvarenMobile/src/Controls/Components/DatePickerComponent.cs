/*
 * A date field built on the text entry: text is parsed first with DateFormat and then by the
 * invariant culture's general rules, and any date set from code is written back as text in
 * DateFormat. DateSelected fires on each text change that parses, with null for an emptied field;
 * unreadable text fires nothing and fails validation as an invalid value.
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
    /// A date typed or picked as text in DateFormat; an empty field is no date. The value is the
    /// date as text in DateFormat.
    /// </summary>
    public class DatePickerComponent : EntryComponent
    {
        public static readonly BindableProperty DateFormatProperty = BindableProperty.Create(nameof(DateFormat), typeof(string), typeof(DatePickerComponent), "yyyy-MM-dd");

        public string DateFormat
        {
            get => (string)GetValue(DateFormatProperty);
            set => SetValue(DateFormatProperty, value);
        }

        public event EventHandler<NullableDateChangedEventArgs> DateSelected;

        public DatePickerComponent() : this(null, null)
        {
        }

        public DatePickerComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            TextChanged += (sender, e) =>
            {
                if (TryParse(e.NewTextValue, out var date))
                {
                    DateSelected?.Invoke(this, new NullableDateChangedEventArgs(date));
                }
            };
        }

        public DateTime? NullableDate
        {
            // Null both for empty and for unreadable text; IsValid tells the two apart.
            get => TryParse(Text, out var date) ? date : null;
            set => Text = value?.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public DateTime Date
        {
            // Falls back to today, so reading Date never reveals that the field is empty.
            get => NullableDate ?? DateTime.Today;
            set => NullableDate = value;
        }

        public override object GetComponentValue()
        {
            return NullableDate?.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public override void SetComponentValue(object value)
        {
            // A DateTime or readable text is rewritten in DateFormat; other text, such as a value
            // in an unknown format, is shown as it is and then fails IsValid, and null empties the
            // field.
            if (value is DateTime date || DateTime.TryParse(value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                NullableDate = date;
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

        private bool TryParse(string text, out DateTime? date)
        {
            date = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                // Empty text counts as parsed with no date, so an empty optional field passes
                // validation.
                return true;
            }

            if (DateTime.TryParseExact(text, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
            {
                date = value;
                return true;
            }

            return false;
        }
    }
}
