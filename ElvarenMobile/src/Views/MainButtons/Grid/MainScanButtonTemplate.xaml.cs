/*
 * Code-behind for a TransparentGrid subclass whose content comes from its XAML markup, compiled
 * ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Grid
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainScanButtonTemplate : Elvaren.Mobile.Controls.TransparentGrid
    {
        public MainScanButtonTemplate()
        {
            // Builds the children declared in the XAML; skipping it leaves the grid empty.
            InitializeComponent();
        }
    }
}
