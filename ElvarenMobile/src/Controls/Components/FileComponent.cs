/*
 * Shows a label, a picker button and a message line; the button is created for the file picker
 * command on File fields and the image picker command on any other type. The button text shows
 * FileName, or the Add text while FileName is null. Only the name is the component's value.
 */
using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components
{
    /// <summary>
    /// A photo or file field: the button opens the page's picker, which fills FileName and
    /// FileBase64. A stored file shows only its name and is not sent again.
    /// </summary>
    public class FileComponent : BaseComponent
    {
        private string _fileName;

        public FileComponent() : this(null, null)
        {
        }

        public FileComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            var button = CreateCommandButton(DataPropertyType?.FieldType == UiPresentation.File ? "FilePickerCommand" : "ImagePickerCommand");
            button.SetBinding(Button.TextProperty, new Binding(nameof(FileName), source: this) { TargetNullValue = AppResources.Add });

            var layout = new StackLayout { Spacing = 2 };
            layout.Children.Add(CreateLabel());
            layout.Children.Add(button);
            layout.Children.Add(CreateMessageLabel());
            Content = layout;
        }

        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                OnPropertyChanged();
                // Not awaited, so the setter returns before the notification ends;
                // OnPropertyChanged runs first, so the button text is already updated.
                NotifyAsync();
            }
        }

        public string FileBase64 { get; set; }

        /// <summary>
        /// Empty rather than null when there is no type or no tags.
        /// </summary>
        public IEnumerable<string> Tags => DataPropertyType?.Tags ?? Enumerable.Empty<string>();

        public override object GetComponentValue()
        {
            return FileName;
        }

        public override void SetComponentValue(object value)
        {
            FileName = value?.ToString();
            // A value set from outside carries no content, so FileBase64 is reset.
            FileBase64 = null;
        }
    }
}
