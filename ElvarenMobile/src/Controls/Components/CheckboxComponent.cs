/*
 * A checkbox field laid out as a two-column grid: the box in a 30-wide column, the label beside
 * it, and the message on a second row spanning both columns.
 */
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components
{
    public class CheckboxComponent : BoolComponent
    {
        /// <summary>
        /// Builds a standalone checkbox: no mediator and no data property, so the label text stays
        /// empty and NotifyAsync does nothing.
        /// </summary>
        public CheckboxComponent() : this(null, null)
        {
        }

        public CheckboxComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            var checkBox = new CheckBox();
            checkBox.SetDynamicResource(CheckBox.ColorProperty, "PrimaryColor");
            // The two-way binding keeps the box and IsChecked in step, so taps reach NotifyAsync
            // and SetComponentValue moves the box.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsChecked), BindingMode.TwoWay, source: this));

            var label = CreateLabel();
            label.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(label, 1);

            var message = CreateMessageLabel();
            Grid.SetRow(message, 1);
            Grid.SetColumnSpan(message, 2);

            var grid = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition { Width = 30 }, new ColumnDefinition { Width = GridLength.Star } },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } }
            };
            grid.Children.Add(checkBox);
            grid.Children.Add(label);
            grid.Children.Add(message);
            Content = grid;
        }
    }
}
