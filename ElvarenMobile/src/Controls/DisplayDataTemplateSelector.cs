/*
 * Picks one of five templates from a FieldGroup's field type: file, image, position and signature
 * each have their own, and any other type, or an item that is not a FieldGroup, gets the text
 * template.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Views.Templates.DataObject;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// Shows a group of field values by the group's field type; every type without a template of
    /// its own shows as text.
    /// </summary>
    public class DisplayDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Created once per selector, so every call returns the same instances instead of new
        /// templates.
        /// </summary>
        private readonly DataTemplate _textContentTemplate = new DataTemplate(typeof(TextContentTemplate));
        private readonly DataTemplate _fileContentTemplate = new DataTemplate(typeof(FileContentTemplate));
        private readonly DataTemplate _imageContentTemplate = new DataTemplate(typeof(ImageContentTemplate));
        private readonly DataTemplate _positionContentTemplate = new DataTemplate(typeof(PositionContentTemplate));
        private readonly DataTemplate _signatureContentTemplate = new DataTemplate(typeof(SignatureContentTemplate));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null or non-FieldGroup item gives a null type, which falls to the default case.
            switch ((item as FieldGroup)?.FieldType)
            {
                case UiPresentation.File:
                    return _fileContentTemplate;
                case UiPresentation.Image:
                    return _imageContentTemplate;
                case UiPresentation.Position:
                    return _positionContentTemplate;
                case UiPresentation.Signature:
                    return _signatureContentTemplate;
                default:
                    return _textContentTemplate;
            }
        }
    }
}
