/*
 * Code-behind for a list cell layout defined in compiled XAML and built on TransparentGrid.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageCellContent : TransparentGrid
    {
        public ImageCellContent()
        {
            // Loads the compiled XAML markup. Named child elements stay unset until this call
            // runs.
            InitializeComponent();
        }
    }
}
