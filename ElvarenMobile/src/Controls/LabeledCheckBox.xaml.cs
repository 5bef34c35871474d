/*
 * A Grid that pairs a label and a checkbox declared in its XAML, exposing LabelText and IsChecked
 * as two-way bindable properties. The static change callbacks push property values into the inner
 * controls. The constructor feeds the checkbox's CheckedChanged back into IsChecked, so state
 * flows both ways. The round trip stops because a bindable property does not raise its change
 * callback when set to its current value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabeledCheckBox : Grid
    {
        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(LabeledCheckBox), string.Empty, BindingMode.TwoWay, null, OnLabelChanged);

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(LabeledCheckBox), false, BindingMode.TwoWay, null, OnCheckChanged);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public LabeledCheckBox()
        {
            InitializeComponent();

            // This must follow InitializeComponent, since checkBox is created there.
            checkBox.CheckedChanged += (s, e) => { IsChecked = e.Value; };
        }

        static void OnLabelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null LabelText fails the string test, so the label keeps its previous text.
            if (!(bindable is LabeledCheckBox cb) || !(newValue is string))
            {
                return;
            }

            cb.label.Text = (string)newValue;
        }

        /// <summary>
        /// This runs both for bound changes and for the echo from CheckedChanged; in the echo the
        /// checkbox already holds the value.
        /// </summary>
        static void OnCheckChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is LabeledCheckBox cb) || !(newValue is bool))
            {
                return;
            }

            cb.checkBox.IsChecked = (bool)newValue;
        }
    }
}
