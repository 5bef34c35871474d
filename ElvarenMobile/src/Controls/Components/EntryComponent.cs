/*
 * Wraps a single-line entry in a styled frame between a label and a message line, and binds the
 * entry to the component's Text, Keyboard and Placeholder, so those properties drive the entry and
 * typing flows back into Text. The field type picks both the keyboard at construction and the
 * format check in IsValid. Every text change is re-raised as TextChanged and then reported through
 * NotifyAsync. Empty text counts as no value and passes validation.
 */
using System;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Controls.Components.Validations;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components
{
    /// <summary>
    /// A text field; e-mail, URL and phone fields check the text's form.
    /// </summary>
    public class EntryComponent : BaseComponent
    {
        #region -- Bindable Properties --

        /// <summary>
        /// Two-way by default, so a page binding both fills the field and receives typed text.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(EntryComponent), null, BindingMode.TwoWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(EntryComponent), Keyboard.Default);

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(EntryComponent));

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        #endregion

        /// <summary>
        /// Protected so derived components can add views to this stack.
        /// </summary>
        protected readonly StackLayout _layout;
        private readonly RbEntry _entry = new RbEntry { FontSize = 14 };

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public EntryComponent() : this(null, null)
        {
        }

        public EntryComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            // Two-way: typing updates Text, and setting Text, as SetComponentValue does, updates
            // the entry.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.TextChanged += OnEntryTextChanged;

            var frame = new Frame { Content = _entry };
            frame.SetDynamicResource(StyleProperty, "EditorFrameStyle");

            _layout = new StackLayout { Spacing = 2 };
            _layout.Children.Add(CreateLabel());
            _layout.Children.Add(frame);
            _layout.Children.Add(CreateMessageLabel());
            Content = _layout;

            // A null or unlisted field type matches no case and keeps the default keyboard.
            switch (DataPropertyType?.FieldType)
            {
                case UiPresentation.Email:
                    Keyboard = Keyboard.Email;
                    break;
                case UiPresentation.Url:
                    Keyboard = Keyboard.Url;
                    break;
                case UiPresentation.PhoneNo:
                    Keyboard = Keyboard.Telephone;
                    break;
            }
        }

        public override object GetComponentValue()
        {
            // Null and empty both read as no value, so DynamicContainerComponent's summary leaves
            // a blank field out.
            return string.IsNullOrEmpty(Text) ? null : Text;
        }

        public override void SetComponentValue(object value)
        {
            // A null value clears the field; any other value shows as its ToString.
            Text = value?.ToString();
        }

        protected override bool IsValid()
        {
            // A blank field is valid here; format checks apply only to non-empty text.
            if (string.IsNullOrEmpty(Text))
            {
                return true;
            }

            switch (DataPropertyType?.FieldType)
            {
                case UiPresentation.Email:
                    return Validators.IsEmail(Text);
                case UiPresentation.Url:
                    return Validators.IsUrl(Text);
                case UiPresentation.PhoneNo:
                    return Validators.IsPhoneNumber(Text);
                default:
                    return true;
            }
        }

        /// <summary>
        /// This is async void because it is an event handler; TextChanged subscribers run before
        /// NotifyAsync starts.
        /// </summary>
        private async void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            TextChanged?.Invoke(this, e);
            await NotifyAsync();
        }
    }
}
