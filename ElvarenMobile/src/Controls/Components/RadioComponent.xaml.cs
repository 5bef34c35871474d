/*
 * Shows a labelled group of radio buttons built from ItemsSource and keeps the checked button and
 * SelectedItem in step in both directions. Changes reaching OnPropertyChanged are copied onto the
 * label, message and buttons. A new ItemsSource rebuilds the buttons, and a new SelectedItem
 * re-checks them. A button becoming checked raises SelectedItemChanged, and the handler writes
 * that button's value into SelectedItem and calls NotifyAsync.
 */
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioComponent : OptionsComponent
    {
        public static readonly BindableProperty GroupNameProperty = BindableProperty.Create("GroupName", typeof(string), typeof(RadioComponent));

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// Lets the control be created with no mediator or data property; both reach the base as
        /// null.
        /// </summary>
        public RadioComponent() : this(null, null)
        {
        }

        public RadioComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            // OnPropertyChanged can run before this body, for example while the base constructor
            // sets properties, and it initializes the XAML too; the shared flag keeps
            // InitializeComponent to a single call.
            if (!_initialized)
            {
                _initialized = true;
                InitializeComponent();
            }

            // Every raise of the event ends here, whether it comes from a button's CheckedChanged
            // or from UpdateSelectedItem.
            SelectedItemChanged += OnSelectedItemChanged;
        }

        public override object GetComponentValue()
        {
            return GetSelectedValue();
        }

        public override void SetComponentValue(object value)
        {
            SetSelectedValue(value);
        }

        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Without this, editorControl and the label controls would still be null for property
            // changes raised before the constructor body has run.
            if (!_initialized)
            {
                _initialized = true;
                InitializeComponent();
            }
            base.OnPropertyChanged(propertyName);

            // The buttons are read lazily, so each loop below walks the current children of
            // editorControl.
            var radioButtons = GetRadioButtons() ?? Enumerable.Empty<RadioButton>();

            switch (propertyName)
            {
                case "IsEnabled":
                    editorControl.IsEnabled = this.IsEnabled;
                    foreach (RadioButton radioButton in radioButtons)
                        radioButton.IsEnabled = this.IsEnabled;
                    break;
                case "GroupName":
                    foreach (RadioButton radioButton in radioButtons)
                        radioButton.GroupName = this.GroupName;
                    break;
                case "LabelText":
                    editorLabel.Text = this.LabelText;
                    break;
                case "LabelFontFamily":
                    editorLabel.FontFamily = this.LabelFontFamily;
                    break;
                case "LabelFontAttributes":
                    editorLabel.FontAttributes = this.LabelFontAttributes;
                    break;
                case "Message":
                    editorMessage.Text = this.Message;
                    // An empty or null message hides the line instead of leaving a blank gap.
                    editorMessage.IsVisible = !string.IsNullOrEmpty(this.Message);
                    break;
                case "ItemsSource":
                    UpdateRadioButtons();
                    break;
                case "SelectedItem":
                    await UpdateSelectedItem();
                    break;
            }
        }

        private void UpdateRadioButtons()
        {
            // A null source leaves the existing buttons in place rather than clearing them.
            if (ItemsSource == null)
                return;

            editorControl.Children.Clear();
            var radioButtonStyle = AppResourceHelper.GetStyle("RadioButtonStyle");
            foreach (var item in ItemsSource)
            {
                var radioButton = new RadioButton
                {
                    Style = radioButtonStyle,
                    Content = item.Name,
                    Value = item,
                    GroupName = GroupName,
                    TextColor = GetColor(item),
                    // A selection set before the items is shown on its rebuilt button.
                    IsChecked = IsSelectedItem(item)
                };
                // Only the button that becomes checked raises the event; the button unchecked in
                // the same group reports false and is ignored, so one user change gives one event.
                radioButton.CheckedChanged += (sender, e) =>
                {
                    if (e.Value)
                        SelectedItemChanged?.Invoke(radioButton, e);
                };

                editorControl.Children.Add(radioButton);
            }
        }

        private async Task UpdateSelectedItem()
        {
            var radioButtons = GetRadioButtons();
            if (radioButtons == null)
                return;

            foreach (var radioButton in radioButtons)
            {
                if (IsSelectedItem(radioButton.Value))
                {
                    // Checking a button raises the event through CheckedChanged; one already
                    // checked raises it here.
                    var wasChecked = radioButton.IsChecked;
                    radioButton.IsChecked = true;

                    if (wasChecked)
                        SelectedItemChanged?.Invoke(radioButton, new EventArgs());
                }
                else
                {
                    // Buttons that don't match are cleared explicitly, so at most the matching
                    // buttons stay checked.
                    radioButton.IsChecked = false;
                }
            }

            await NotifyAsync();
        }

        /// <summary>
        /// A string SelectedItem matches a ColorSelectOptionModel by the text of its Value, e.g.
        /// "2" matches an option whose Value is 2. Every other case compares object references, so
        /// an equal but separate object does not match.
        /// </summary>
        private bool IsSelectedItem(object value)
        {
            if (SelectedItem is string strValue)
            {
                if (value is ColorSelectOptionModel selectOption)
                    return strValue == selectOption.Value?.ToString();
            }
            
            return value == SelectedItem;
        }

        private async void OnSelectedItemChanged(object sender, EventArgs e)
        {
            // A sender that is not a RadioButton leaves SelectedItem unchanged, but the change is
            // still sent through NotifyAsync.
            if (sender is RadioButton radioButton)
                SelectedItem = radioButton.Value;

            await NotifyAsync();
        }

        private IEnumerable<RadioButton> GetRadioButtons()
        {
            // Non-button children of editorControl are skipped, and the sequence is empty rather
            // than null when there are no buttons.
            foreach (var control in editorControl.Children.Where(v => v is RadioButton))
            {
                yield return control as RadioButton;
            }
        }
    }
}
