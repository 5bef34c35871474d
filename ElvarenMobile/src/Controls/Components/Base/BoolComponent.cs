/*
 * A field whose value is one bool, IsChecked; subclasses supply the view and bind it two-way to
 * IsChecked.
 */
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components.Base
{
    public class BoolComponent : BaseComponent
    {
        /// <summary>
        /// Every change, including the one SetComponentValue makes when the form fills the field,
        /// calls NotifyAsync.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(BoolComponent), false, BindingMode.TwoWay,
            propertyChanged: async (bindable, oldValue, newValue) => await ((BoolComponent)bindable).NotifyAsync());

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public BoolComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
        }

        public override object GetComponentValue()
        {
            return IsChecked;
        }

        public override void SetComponentValue(object value)
        {
            // A bool is used as it is; anything else is parsed as text, so "TRUE" gives true while
            // "1", null or unreadable text gives false.
            IsChecked = value is bool isChecked ? isChecked : bool.TryParse(value?.ToString(), out var parsed) && parsed;
        }
    }
}
