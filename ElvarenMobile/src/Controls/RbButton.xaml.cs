/*
 * Builds a tappable button on a PancakeView by copying its bindable properties to named child
 * elements: text and font go to a label, a glyph to an icon whose image shows only when the glyph
 * is set, and border and background to an inner view. InitializeComponent runs once, on the first
 * property change or in the constructor, whichever comes first. A tap on the inner view runs
 * Command on the main thread through Execute.
 */
using System.Windows.Input;
using Elvaren.Mobile.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Elvaren.Mobile.Controls
{
    public partial class RbButton : PancakeView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(RbButton), null);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create("Icon", typeof(string), typeof(RbButton), null);
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Text color is applied through this change callback instead of the switch in
        /// OnPropertyChanged, so it reaches the label only when the value changes.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(RbButton), Color.White, propertyChanged: OnTextColorChanged);
        private static void OnTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = bindable as RbButton;
            if (button == null)
                return;

            button.label.TextColor = (Color)newValue;
        }
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(RbButton), AppResourceHelper.PrimaryColor);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(RbButton), null);
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(RbButton), null);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Ensures InitializeComponent runs exactly once, whether the constructor or
        /// OnPropertyChanged reaches it first.
        /// </summary>
        private bool _initialized;

        public RbButton()
        {
            // If OnPropertyChanged already built the children, this step is skipped.
            if (!_initialized)
            {
                _initialized = true;
                InitializeComponent();
            }

            // Add a Tap Gesture to the pancake view itself
            var tap = new TapGestureRecognizer();
            // Command is read when the tap happens, so rebinding it later needs no new recognizer.
            tap.Tapped += ((s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Execute(Command);
                });
            });
            // The recognizer is attached to the inner element named button, not to this control.
            button.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// Passes null as the parameter. A null command, or one whose CanExecute returns false,
        /// makes the tap do nothing.
        /// </summary>
        public static void Execute(ICommand command)
        {
            if (command == null)
                return;
            if (command.CanExecute(null))
                command.Execute(null);
        }

        /// <summary>
        /// Get-only, so reading Visual through an RbButton reference always yields
        /// VisualMarker.Default.
        /// </summary>
        public Xamarin.Forms.IVisual Visual
        {
            get { return VisualMarker.Default; }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Property changes raised before the constructor body runs build the children here, so
            // the switch below never touches elements that don't exist yet.
            if (!_initialized)
            {
                _initialized = true;
                InitializeComponent();
            }
            base.OnPropertyChanged(propertyName);
            switch (propertyName)
            {
                case nameof(Text):
                    label.Text = Text;
                    break;
                case nameof(Icon):
                    icon.Glyph = Icon;
                    // A null or empty glyph hides the image.
                    image.IsVisible = !string.IsNullOrEmpty(Icon);
                    break;
                case nameof(BorderColor):
                    // The border is created at thickness 2 the first time a border color is set.
                    // Later changes only recolor it.
                    if (button.Border == null)
                        button.Border = new Border { Thickness = 2 };
                    button.Border.Color = BorderColor;
                    break;
                case nameof(FontFamily):
                    label.FontFamily = FontFamily;
                    break;
                case nameof(BackgroundColor):
                    // Copies this control's background onto the inner view so the two stay the
                    // same.
                    button.BackgroundColor = this.BackgroundColor;
                    break;
            }
        }
    }
}
