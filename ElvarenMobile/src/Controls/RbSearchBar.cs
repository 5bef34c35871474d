/*
 * Search bar that takes the app's "AppBarSearch" style and, once the user pauses typing, runs the
 * command bound to "FilterCommand" with the current "Text" as its parameter.
 */
using System.Windows.Input;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    public class RbSearchBar : SearchBar
    {
        public static readonly BindableProperty FilterCommandProperty = BindableProperty.Create(
            nameof(FilterCommand),
            typeof(ICommand),
            typeof(RbSearchBar));

        public RbSearchBar()
        {
            // The resource must already exist in Application.Current when the control is built, or
            // this lookup throws.
            Style = (Style)Application.Current.Resources["AppBarSearch"];

            var behavior = new UserStoppedTypingBehavior();

            behavior.SetBinding(UserStoppedTypingBehavior.CommandProperty, "FilterCommand");
            behavior.SetBinding(UserStoppedTypingBehavior.CommandParameterProperty, "Text");
            // The keyboard stays open so the user can keep refining the filter.
            behavior.ShouldDismissKeyboardAutomatically = false;
            // Waits 500 milliseconds without typing before the command runs.
            behavior.StoppedTypingTimeThreshold = 500;

            Behaviors.Add(behavior);
        }

        public ICommand FilterCommand
        {
            get => (ICommand)GetValue(FilterCommandProperty);
            set => SetValue(FilterCommandProperty, value);
        }
    }
}
