/*
 * The base of every form field: it holds the data property it edits, a validation state shown
 * through HasErrors and Message, and builders for the label, message label and command button that
 * subclasses put in their layout. Subclasses override GetComponentValue, SetComponentValue and
 * IsValid; Validate combines IsValid with the required rule and DisplayResult publishes the first
 * error. When a value changes, a subclass calls NotifyAsync and the mediator decides whether to
 * check it again.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Elvaren.Mobile.Converters;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components.Base
{
    /// <summary>
    /// One field of a form: shows and edits the value of one data property. Subclasses react to
    /// the label and message properties in OnPropertyChanged, which can run during this
    /// constructor.
    /// </summary>
    public class BaseComponent : ContentView
    {
        #region -- Bindable Properties --

        public static readonly BindableProperty LabelTextProperty = BindableProperty.Create(nameof(LabelText), typeof(string), typeof(BaseComponent));

        public string LabelText
        {
            get => (string)GetValue(LabelTextProperty);
            set => SetValue(LabelTextProperty, value);
        }

        public static readonly BindableProperty LabelFontFamilyProperty = BindableProperty.Create(nameof(LabelFontFamily), typeof(string), typeof(BaseComponent));

        public string LabelFontFamily
        {
            get => (string)GetValue(LabelFontFamilyProperty);
            set => SetValue(LabelFontFamilyProperty, value);
        }

        public static readonly BindableProperty LabelFontAttributesProperty = BindableProperty.Create(nameof(LabelFontAttributes), typeof(FontAttributes), typeof(BaseComponent), FontAttributes.None);

        public FontAttributes LabelFontAttributes
        {
            get => (FontAttributes)GetValue(LabelFontAttributesProperty);
            set => SetValue(LabelFontAttributesProperty, value);
        }

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(BaseComponent));

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(BaseComponent));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(BaseComponent));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        #endregion

        protected bool _initialized;
        /// <summary>
        /// May be null, as when a component comes from a parameterless constructor; NotifyAsync
        /// then does nothing.
        /// </summary>
        protected readonly IFormMediator _mediator;
        private bool _hasErrors;

        public BaseComponent(IFormMediator mediator, DataPropertyModel dataProperty)
        {
            _mediator = mediator;
            DataProperty = dataProperty;

            // Without a data property type, as from a parameterless constructor, the label stays
            // empty until LabelText is set.
            if (DataPropertyType != null)
            {
                LabelText = DataPropertyType.Name;
            }
        }

        public DataPropertyModel DataProperty { get; }

        /// <summary>
        /// Null when DataProperty is null; the code here reads it through ?. or a null check.
        /// </summary>
        public DataPropertyTypeModel DataPropertyType => DataProperty?.DataPropertyType;

        public bool HasErrors
        {
            get => _hasErrors;
            // Raises PropertyChanged on every set, even when the value is unchanged.
            protected set
            {
                _hasErrors = value;
                OnPropertyChanged();
            }
        }

        public Color FocusColor => AppResourceHelper.PrimaryColor;

        #region -- Public helpers --

        /// <summary>
        /// The base returns null, so a subclass that does not override it reads as empty and fails
        /// Validate on a required field.
        /// </summary>
        public virtual object GetComponentValue()
        {
            return null;
        }

        public virtual void SetComponentValue(object value)
        {
        }

        /// <summary>
        /// A value that is not valid fails first; an empty value fails only on a required field.
        /// </summary>
        public virtual ValidationResult Validate(bool displayErrorMessages = true)
        {
            // For a required text field holding three spaces, IsValid passes, the text is
            // whitespace, and the result holds ErrorRequired; with displayErrorMessages false the
            // same error is returned but HasErrors and Message stay as they were.
            var result = new ValidationResult();
            var value = GetComponentValue();

            if (!IsValid())
            {
                result.Errors.Add(AppResources.ErrorInvalidValue);
            }
            else if (DataPropertyType?.Required == true && (value == null || value is string text && string.IsNullOrWhiteSpace(text)))
            {
                result.Errors.Add(AppResources.ErrorRequired);
            }

            return DisplayResult(result, displayErrorMessages);
        }

        public virtual void Clear()
        {
            // The value is reset before the error state, so any check that its change notification
            // starts is overwritten by the cleared HasErrors and Message.
            SetComponentValue(null);
            HasErrors = false;
            Message = null;
        }

        #endregion

        #region -- Protected helpers --

        /// <summary>
        /// The base accepts any value; subclasses that parse text override it to reject what they
        /// cannot read.
        /// </summary>
        protected virtual bool IsValid()
        {
            return true;
        }

        protected ValidationResult DisplayResult(ValidationResult result, bool displayErrorMessages)
        {
            // With display off the component's state is left untouched, which lets a caller test a
            // value without showing anything.
            if (displayErrorMessages)
            {
                HasErrors = result.Errors.Any();
                // FirstOrDefault yields null when there are no errors, which clears the message.
                Message = result.Errors.FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Tells the form that the value changed; a field that shows errors is checked again, so
        /// the message goes away once the value is right.
        /// </summary>
        protected Task NotifyAsync()
        {
            // HasErrors is passed as the validate flag, so a field without errors is not checked
            // while it changes, only when the whole form is validated; with no mediator this
            // returns a finished task.
            return _mediator?.NotifyAsync(this, HasErrors) ?? Task.CompletedTask;
        }

        protected Label CreateLabel()
        {
            var label = new Label();
            label.SetDynamicResource(StyleProperty, "EditorLabelStyle");
            // The bindings use this component as source, so later changes to LabelText or the font
            // properties reach the label.
            label.SetBinding(Label.TextProperty, new Binding(nameof(LabelText), source: this));
            label.SetBinding(Label.FontFamilyProperty, new Binding(nameof(LabelFontFamily), source: this));
            label.SetBinding(Label.FontAttributesProperty, new Binding(nameof(LabelFontAttributes), source: this));
            return label;
        }

        /// <summary>
        /// The button runs Command with this component; by default Command is the page view
        /// model's command of that name.
        /// </summary>
        protected Button CreateCommandButton(string viewModelCommand)
        {
            // Binds Command to the property named viewModelCommand on the nearest ancestor whose
            // binding context is a BaseViewModel, such as ScanCodeCommand for the scanner field.
            SetBinding(CommandProperty, new Binding(viewModelCommand, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(BaseViewModel))));

            // The parameter is the component itself, so the view model's command learns which
            // field to act on.
            var button = new Button { CommandParameter = this };
            button.SetDynamicResource(StyleProperty, "SecondaryButtonStyle");
            button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            return button;
        }

        protected Label CreateMessageLabel()
        {
            var label = new Label();
            label.SetDynamicResource(StyleProperty, "EditorMessageStyle");
            label.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));
            // Visibility follows Message through EmptyToBoolConverter, so it changes together with
            // the message text.
            label.SetBinding(IsVisibleProperty, new Binding(nameof(Message), source: this, converter: new EmptyToBoolConverter()));
            return label;
        }

        #endregion
    }
}
