/*
 * Code-behind for a TransparentGrid subclass whose content is declared in compiled XAML.
 */
using Xamarin.Forms.Xaml;
using Elvaren.Mobile.Controls;

namespace Elvaren.Mobile.Views.MainButtons.Grid
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainListsButtonTemplate : TransparentGrid
    {
        public MainListsButtonTemplate()
        {
            // Creates the XAML-declared children when the template is constructed.
            InitializeComponent();
        }
    }
}
