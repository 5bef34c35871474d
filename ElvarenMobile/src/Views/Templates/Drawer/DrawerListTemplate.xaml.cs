/*
 * Code-behind for a drawer list view whose constructor only builds its XAML layout, compiled at
 * build time.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Drawer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerListTemplate : TransparentGrid
    {
        public DrawerListTemplate()
        {
            InitializeComponent();
        }
    }
}
