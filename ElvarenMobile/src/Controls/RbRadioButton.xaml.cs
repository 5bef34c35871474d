/*
 * Wraps a XAML-defined inner radio button and label as one bindable control. The IsChecked,
 * GroupName and Text properties each push their new value into the inner radio button through a
 * change callback. The inner button's CheckedChanged event is re-raised as this control's own
 * event. Tapping the label checks the inner button.
 */
using System;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    public partial class RbRadioButton : StackLayout
    {
        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public event EventHandler<CheckedChangedEventArgs> CheckedChanged;
        public RbRadioButton()
        {
            InitializeComponent();
            // The inner button is passed on as sender, not this control, so handlers get the
            // wrapped radio button.
            radioButton.CheckedChanged += (sender, e) => CheckedChanged?.Invoke(sender, e);
        }
        /// <summary>
        /// This sets only the inner button, so CheckedChanged fires through the forwarding above,
        /// but this control's IsChecked value is not written here.
        /// </summary>
        private void OnLabelTapped(object sender, EventArgs e) => radioButton.IsChecked = true;
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create("IsChecked", typeof(bool), typeof(RbRadioButton), null, BindingMode.TwoWay, null, OnIsCheckedChanged);
        public static readonly BindableProperty GroupNameProperty =
            BindableProperty.Create("GroupName", typeof(string), typeof(RbRadioButton), null, BindingMode.TwoWay, null, OnGroupNameChanged);
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(RbRadioButton), null, BindingMode.TwoWay, null, OnTextChanged);
        /// <summary>
        /// Value has no change callback: it is stored for bindings to read and never reaches the
        /// inner button.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(object), typeof(RbRadioButton), null, BindingMode.TwoWay);
        private static void OnIsCheckedChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((RbRadioButton)bindable).radioButton.IsChecked = (bool)newValue;
        private static void OnGroupNameChanged(BindableObject bindable, object oldValue, object newValue) =>
            ((RbRadioButton)bindable).radioButton.GroupName = (string)newValue;
        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (RbRadioButton)bindable;
            control.radioButton.Content = (string)newValue;
            // The text goes to the inner button's Content on every platform, and on Android it
            // also goes into the label.
            if (Device.RuntimePlatform == Device.Android)
            {
                control.label.Text = (string)newValue;
            }
        }
    }
}
