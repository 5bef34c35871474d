/*
 * Code-behind for a XAML view, compiled at build time, that extends TransparentGrid and takes its
 * content from its XAML.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Drawer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DrawerActionTemplate : TransparentGrid
    {
        public DrawerActionTemplate()
        {
            // Builds the children declared in the XAML; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
