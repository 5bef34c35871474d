/*
 * Builds one row for each ColorSelectOptionModel in ItemsSource, with a check box beside the
 * option's name colored by GetColor, and keys each box by its option. The value is read back from
 * the boxes on every call rather than stored, and any change to a box is reported through
 * NotifyAsync.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components
{
    /// <summary>
    /// Several options of a field, one check box each; the value is the list of the checked
    /// options' values (a stored list may also come as "a,b" text).
    /// </summary>
    public class MultiSelectComponent : OptionsComponent
    {
        private readonly StackLayout _options = new StackLayout { Spacing = 0 };
        private readonly Dictionary<ColorSelectOptionModel, CheckBox> _checkBoxes = new Dictionary<ColorSelectOptionModel, CheckBox>();

        public MultiSelectComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            // A null ItemsSource, or items of other types, add no rows.
            foreach (var option in ItemsSource?.OfType<ColorSelectOptionModel>() ?? Enumerable.Empty<ColorSelectOptionModel>())
            {
                var checkBox = new CheckBox();
                checkBox.SetDynamicResource(CheckBox.ColorProperty, "PrimaryColor");
                checkBox.CheckedChanged += async (sender, e) => await NotifyAsync();
                _checkBoxes[option] = checkBox;

                var row = new StackLayout { Orientation = StackOrientation.Horizontal };
                row.Children.Add(checkBox);
                row.Children.Add(new Label { Text = option.Name, TextColor = GetColor(option), VerticalTextAlignment = TextAlignment.Center });
                _options.Children.Add(row);
            }

            var layout = new StackLayout { Spacing = 2 };
            layout.Children.Add(CreateLabel());
            layout.Children.Add(_options);
            layout.Children.Add(CreateMessageLabel());
            Content = layout;
        }

        public override object GetComponentValue()
        {
            var values = _checkBoxes.Where(c => c.Value.IsChecked).Select(c => c.Key.Value).ToList();
            // Returns null rather than an empty list when nothing is checked.
            return values.Any() ? values : null;
        }

        public override void SetComponentValue(object value)
        {
            // The string test comes first because a string is also IEnumerable. Example: "a, b"
            // gives "a" and "b" after trimming; null becomes a one-item array whose null is
            // dropped, so every box ends unchecked.
            var chosen = (value is string text ? text.Split(',') : value is IEnumerable list ? list.Cast<object>() : new[] { value })
                .Where(v => v != null)
                .Select(v => v.ToString().Trim())
                .ToList();
            foreach (var pair in _checkBoxes)
            {
                // This is an ordinal text match on ToString, so 1 matches "1" but "A" does not
                // match "a".
                pair.Value.IsChecked = chosen.Contains(pair.Key.Value?.ToString());
            }
        }
    }
}
