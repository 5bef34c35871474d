/*
 * Wraps a signature pad as a form component. The constructor builds the XAML once and subscribes
 * to stroke completion, which tells the mediator, if any, that the component now holds a value.
 * GetComponentValue only reports whether anything is drawn, while GetSignatureAsync renders the
 * strokes to PNG and returns Base64 text. Property changes are copied onto the inner pad, label
 * and message controls.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Threading.Tasks;

using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Controls.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignatureComponent : BaseComponent
    {
        public SignatureComponent()
            : this(null, null)
        { }

        public SignatureComponent(IFormMediator mediator, DataPropertyModel dataProperty)
            : base(mediator, dataProperty)
        { 
            // OnPropertyChanged also initializes lazily in case a property changes before this
            // body runs; the flag keeps InitializeComponent to a single call.
            if (!this._initialized)
            {
                this._initialized = true;
                this.InitializeComponent();
            }

            this.editorControl.StrokeCompleted += this.OnStrokeCompleted;
        }

        public async Task<string> GetSignatureAsync()
        {
            // A blank pad gives null, so callers can tell a missing signature from an image.
            if (this.editorControl.IsBlank)
                return null;

            var imageStream = await this.editorControl.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, true, true);

            return await FileHelper.ConvertToBase64(imageStream);
        }

        public override object GetComponentValue()
        {
            if (this.editorControl.IsBlank)
                return null;

            // The value is only a marker of presence; the image itself comes from
            // GetSignatureAsync.
            return true;
        }

        /// <summary>
        /// Ignored: assigning a value leaves the pad unchanged.
        /// </summary>
        public override void SetComponentValue(object value)
        { }

        public override void Clear()
        {
            base.Clear();

            this.editorControl.Clear();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The switch below uses controls that exist only after InitializeComponent, so it must
            // run first.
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
                    // The message is hidden when empty, so it takes no layout space.
                    this.editorMessage.IsVisible = !string.IsNullOrEmpty(this.Message);
                    break;
                default:
                    break;
            }
        }

        #region OnEventHandlers

        private async void OnStrokeCompleted(object sender, System.EventArgs e)
        {
            if (this.editorControl.IsBlank)
                return;

            // The mediator is null when the parameterless constructor was used.
            if (this._mediator != null)
                await this._mediator.NotifyAsync(this, true);
        }
        #endregion
    }
}
