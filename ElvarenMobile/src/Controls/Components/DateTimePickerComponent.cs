/*
 * Turns the base date picker into a date-and-time field: it sets a format pattern with hours and
 * minutes, re-raises the base's DateSelected as DateTimeSelected, and exposes NullableDate as
 * NullableDateTime.
 */
using System;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Controls.Components
{
    public class DateTimePickerComponent : DatePickerComponent
    {
        public event EventHandler<NullableDateChangedEventArgs> DateTimeSelected;

        public DateTimePickerComponent() : this(null, null)
        {
        }

        public DateTimePickerComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            DateFormat = "yyyy-MM-dd HH:mm";
            // The sender passed on is this component, not the base's sender.
            DateSelected += (sender, e) => DateTimeSelected?.Invoke(this, e);
        }

        public DateTime? NullableDateTime
        {
            get => NullableDate;
            set => NullableDate = value;
        }
    }
}
