/*
 * Code-behind whose constructor only loads its XAML-defined layout onto the grid.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Row
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainListsButtonTemplate
    	: TransparentGrid
    {
        public MainListsButtonTemplate()
        {
            // Without this call, none of the views in the markup are created.
            InitializeComponent();
        }
    }
}
