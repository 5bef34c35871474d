/*
 * Code-behind for a view derived from TransparentGrid, whose XAML markup is compiled at build
 * time.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Grid
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainActiveTransactionsButtonTemplate : TransparentGrid
    {
        public MainActiveTransactionsButtonTemplate()
        {
            // Loads the layout from the paired XAML; elements named there stay unset until this
            // call.
            InitializeComponent();
        }
    }
}
