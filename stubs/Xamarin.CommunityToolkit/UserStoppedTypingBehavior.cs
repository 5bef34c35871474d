// Stand-in for Xamarin.CommunityToolkit's UserStoppedTypingBehavior: runs the command once the text has not
// changed for StoppedTypingTimeThreshold milliseconds. The behavior takes the binding context of its view.
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class UserStoppedTypingBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(UserStoppedTypingBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(UserStoppedTypingBehavior));

        private InputView _view;
        private CancellationTokenSource _typing;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// This and ShouldDismissKeyboardAutomatically are plain properties here, so XAML can only
        /// set them to fixed values and cannot bind them, unlike the toolkit, where both are
        /// bindable.
        /// </summary>
        public int StoppedTypingTimeThreshold { get; set; } = 1000;

        public bool ShouldDismissKeyboardAutomatically { get; set; }

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            RemoveBinding(BindingContextProperty);
            _typing?.Cancel();
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private async void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            _typing?.Cancel();
            var typing = _typing = new CancellationTokenSource();
            try
            {
                await Task.Delay(StoppedTypingTimeThreshold, typing.Token);
            }
            catch (TaskCanceledException)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                if (typing.IsCancellationRequested || _view == null)
                {
                    return;
                }

                var parameter = CommandParameter ?? _view.Text;
                if (Command?.CanExecute(parameter) == true)
                {
                    Command.Execute(parameter);
                }

                if (ShouldDismissKeyboardAutomatically)
                {
                    _view.Unfocus();
                }
            });
        }
    }
}
