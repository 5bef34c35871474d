/*
 * Code-behind for another XAML view derived from TransparentGrid.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Row
{
    public partial class MainScanButtonTemplate : TransparentGrid
    {
        public MainScanButtonTemplate()
        {
            // Loads the paired XAML markup; the constructor adds no other logic.
            InitializeComponent();
        }
    }
}
