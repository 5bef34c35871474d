using Elvaren.Mobile.Models;
using Elvaren.Mobile.Views.Templates.Drawer;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// A list row of the drawer shows its count on a badge; an operation row shows plain.
    /// </summary>
    public class DrawerActionDataTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate _drawerActionTemplate = new DataTemplate(typeof(DrawerActionTemplate));
        private readonly DataTemplate _drawerListTemplate = new DataTemplate(typeof(DrawerListTemplate));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return (item as DrawerAction)?.IsList == true ? _drawerListTemplate : _drawerActionTemplate;
        }
    }
}
