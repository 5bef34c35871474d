/*
 * Code-behind for a XAML view derived from TransparentGrid.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Row
{
    public partial class MainRowButtonContentTemplate : TransparentGrid
    {
        public MainRowButtonContentTemplate()
        {
            // Builds the children declared in XAML; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
