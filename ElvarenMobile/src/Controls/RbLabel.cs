/*
 * Adds a tap recognizer to a label and binds the recognizer's command and parameter to the label's
 * own TappedCommand and CommandParameter. Because these are bindings, not one-time copies, later
 * changes to either property apply on the next tap without rebuilding the recognizer.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// A label that runs TappedCommand with CommandParameter when tapped.
    /// </summary>
    public class RbLabel : Label
    {
        /// <summary>
        /// Bindable so XAML can bind it to a view model command.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(RbLabel));

        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(RbLabel));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public RbLabel()
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TappedCommand), source: this));
            // CommandParameter is what the command receives on each tap.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tapGesture);
        }
    }
}
