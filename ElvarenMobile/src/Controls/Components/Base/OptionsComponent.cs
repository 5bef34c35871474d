/*
 * A base for fields that choose one item from ItemsSource, which is filled from the data property
 * type's options. SetSelectedValue maps a stored value to an item and GetSelectedValue maps the
 * chosen item back, unwrapping ColorSelectOptionModel to its Value.
 */
using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components.Base
{
    /// <summary>
    /// A field whose value is chosen from ItemsSource; with ColorSelectOptionModel items the value
    /// is the option's Value.
    /// </summary>
    public class OptionsComponent : BaseComponent
    {
        /// <summary>
        /// The bindable property is declared as IEnumerable&lt;object&gt; while the CLR property
        /// uses dynamic; both are the same type at run time.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<object>), typeof(OptionsComponent));

        public IEnumerable<dynamic> ItemsSource
        {
            get => (IEnumerable<dynamic>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(OptionsComponent), null, BindingMode.TwoWay);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public OptionsComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            if (DataPropertyType?.Options != null)
            {
                // ToList copies the list, so later additions to the type's options do not change
                // ItemsSource.
                ItemsSource = DataPropertyType.Options.ToList();
            }
        }

        public object GetSelectedValue()
        {
            return SelectedItem is ColorSelectOptionModel option ? option.Value : SelectedItem;
        }

        /// <summary>
        /// A stored value matches an option by its text, so 3 and "3" select the same option.
        /// </summary>
        public void SetSelectedValue(object value)
        {
            // Plain items match only by Equals, so an int 3 does not select a string "3"; no match
            // leaves nothing selected.
            SelectedItem = value == null
                ? null
                : ItemsSource?.Cast<object>().FirstOrDefault(item => item is ColorSelectOptionModel option
                    ? option.Value?.ToString() == value.ToString()
                    : Equals(item, value));
        }

        public Color GetColor(object option)
        {
            // An option without a colour, or any item that is not an option model, gets
            // Color.Default; otherwise Color.FromHex reads the stored text.
            return option is ColorSelectOptionModel model && !string.IsNullOrEmpty(model.Color)
                ? Color.FromHex(model.Color)
                : Color.Default;
        }
    }
}
