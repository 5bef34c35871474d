using Elvaren.Mobile.Views.Templates.Form;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls.Components.Base
{
    /// <summary>
    /// Shows a form's components: a group container on its shaded panel, every other field as it
    /// is.
    /// </summary>
    public class ComponentDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _fieldDataTemplate = new DataTemplate(typeof(FieldDataTemplate));
        private readonly DataTemplate _groupedFieldDataTemplate = new DataTemplate(typeof(GroupedFieldDataTemplate));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is DynamicContainerComponent ? _groupedFieldDataTemplate : _fieldDataTemplate;
        }
    }
}
