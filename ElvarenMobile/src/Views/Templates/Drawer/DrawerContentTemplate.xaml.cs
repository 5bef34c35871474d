/*
 * Code-behind for a drawer content view whose constructor only builds the layout declared in its
 * XAML.
 */
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Models.DataService;
using Xamarin.Forms;
using Xamarin.Forms.StyleSheets;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Drawer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerContentTemplate : TransparentGrid
    {
        public DrawerContentTemplate()
        {
            // Without this call the grid shows none of its XAML children.
            InitializeComponent();
        }
    }
}
