/*
 * A search-and-filter control. Text in the search bar is copied into the two-way Text property on
 * every change. A behavior runs SearchCommand with the current text once typing pauses for a
 * second. Tapping the filter element runs FilterCommand with no parameter. Both commands go
 * through one helper that skips null commands and checks CanExecute.
 */
using Elvaren.Mobile.Resources.Fonts;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ResX = Elvaren.Mobile.Resources.AppResources;

namespace Elvaren.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterView : ContentView
    {
        /// <summary>
        /// TwoWay, so a bound view model receives the text the user types, pushed in by
        /// OnTextChanged.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(FilterView), null, BindingMode.TwoWay);
        public static readonly BindableProperty SearchCommandProperty =
            BindableProperty.Create(nameof(SearchCommand), typeof(ICommand), typeof(FilterView), null, BindingMode.OneWay);
        public static readonly BindableProperty FilterCommandProperty =
            BindableProperty.Create(nameof(FilterCommand), typeof(ICommand), typeof(FilterView), null, BindingMode.OneWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        public ICommand FilterCommand
        {
            get => (ICommand)GetValue(FilterCommandProperty);
            set => SetValue(FilterCommandProperty, value);
        }

        public FilterView()
        {
            InitializeComponent();

            var filterTap = new TapGestureRecognizer();
            filterTap.Tapped += (s, e) => Execute(FilterCommand);
            filter.GestureRecognizers.Add(filterTap);

            // The threshold is in milliseconds, so the search runs 1000 ms after the last
            // keystroke, and the keyboard stays open so the user can keep typing.
            searchBar.Behaviors.Add(new UserStoppedTypingBehavior
            {
                StoppedTypingTimeThreshold = 1000,
                ShouldDismissKeyboardAutomatically = false,
                Command = new Command(() => Execute(SearchCommand, searchBar.Text))
            });
            // This updates Text on every keystroke, apart from the delayed search.
            searchBar.TextChanged += OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
            => Text = e.NewTextValue;

        /// <summary>
        /// The parameter defaults to null, which is what the filter tap passes.
        /// </summary>
        private static void Execute(ICommand command, object parameter = null)
        {
            if (command is null)
                return;

            if (command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
