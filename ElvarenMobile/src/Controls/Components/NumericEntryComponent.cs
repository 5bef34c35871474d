/*
 * Narrows the text entry to numbers, parsing with the invariant culture as a long for Integer
 * fields and as a decimal for any other type. GetComponentValue and IsValid share TryParse, so
 * unparsable text reads as null and fails validation, while empty text passes.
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
    /// A number field: an Integer field gives a whole number, any other a decimal (invariant
    /// culture).
    /// </summary>
    public class NumericEntryComponent : EntryComponent
    {
        public NumericEntryComponent() : this(null, null)
        {
        }

        public NumericEntryComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            // Set after the base constructor, so it replaces any keyboard the base chose by field
            // type.
            Keyboard = Keyboard.Numeric;
        }

        public override object GetComponentValue()
        {
            return TryParse(out var number) ? number : null;
        }

        public override void SetComponentValue(object value)
        {
            // Invariant formatting keeps the decimal point, so 1.5 shows as "1.5" and parses back.
            Text = value is IFormattable number ? number.ToString(null, CultureInfo.InvariantCulture) : value?.ToString();
        }

        protected override bool IsValid()
        {
            return string.IsNullOrEmpty(Text) || TryParse(out _);
        }

        private bool TryParse(out object number)
        {
            number = null;
            if (DataPropertyType?.FieldType == UiPresentation.Integer)
            {
                var isInteger = long.TryParse(Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var integer);
                number = isInteger ? integer : (object)null;
                return isInteger;
            }

            // NumberStyles.Number also accepts thousands separators, so "1,234.5" gives 1234.5.
            var isDecimal = decimal.TryParse(Text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value);
            number = isDecimal ? value : (object)null;
            return isDecimal;
        }
    }
}
