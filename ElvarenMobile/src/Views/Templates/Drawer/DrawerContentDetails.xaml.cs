/*
 * Backs a StackLayout whose child views are declared in a companion XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Drawer
{
    public partial class DrawerContentDetails : StackLayout
    {
        public DrawerContentDetails()
        {
            // Builds the XAML-declared children, so this class's XAML-named members are unset
            // before this call.
            InitializeComponent();
        }
    }
}
