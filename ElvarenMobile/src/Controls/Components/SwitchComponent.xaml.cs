/*
 * Mirrors properties inherited from BoolComponent onto a XAML switch, label and message, and
 * copies user toggles back into IsChecked. Changes flow outward through the OnPropertyChanged
 * override and inward through the Toggled handler, and the shared _initialized flag loads the XAML
 * once before any child control is touched.
 */
namespace Elvaren.Mobile.Controls.Components
{
    using System.Runtime.CompilerServices;
    using Elvaren.Mobile.Controls.Components.Base;
    using Elvaren.Mobile.Models;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchComponent : BoolComponent
    {
        public SwitchComponent()
            : this(null, null)
        {
        }

        public SwitchComponent(IFormMediator mediator, DataPropertyModel dataProperty)
            : base(mediator, dataProperty)
        {
            // If the base constructor sets properties, the override below runs first and loads the
            // XAML, so this check prevents a second load.
            if (!this._initialized)
            {
                this._initialized = true;
                this.InitializeComponent();
            }

            this.editorControl.Toggled += this.OnToggledChanged;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Loads the XAML on demand, so the named child controls exist even when this runs
            // before the constructor body.
            if (!this._initialized)
            {
                this._initialized = true;
                this.InitializeComponent();
            }
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(this.IsEnabled):
                    this.editorControl.IsEnabled = this.IsEnabled;
                    break;
                case nameof(this.LabelText):
                    this.editorLabel.Text = this.LabelText;
                    break;
                case nameof(this.LabelFontFamily):
                    this.editorLabel.FontFamily = this.LabelFontFamily;
                    break;
                case nameof(this.LabelFontAttributes):
                    this.editorLabel.FontAttributes = this.LabelFontAttributes;
                    break;
                case nameof(this.Message):
                    this.editorMessage.Text = this.Message;
                    // A null or empty message hides the message label.
                    this.editorMessage.IsVisible = !string.IsNullOrEmpty(this.Message);
                    break;
                case nameof(this.IsChecked):
                    this.editorControl.IsToggled = this.IsChecked;
                    break;
            }
        }

        private void OnToggledChanged(object sender, ToggledEventArgs e)
        {
            // Setting IsChecked raises its change, which writes IsToggled back with the value it
            // already holds.
            this.IsChecked = this.editorControl.IsToggled;
        }
    }
}
