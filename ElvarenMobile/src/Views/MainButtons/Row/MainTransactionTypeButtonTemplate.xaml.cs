/*
 * Code-behind for a view based on TransparentGrid, whose XAML markup is compiled at build time
 * instead of parsed at runtime.
 */
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Row
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTransactionTypeButtonTemplate : TransparentGrid
    {
        public MainTransactionTypeButtonTemplate()
        {
            // Builds the child elements from the paired XAML, so it must run before any of them
            // are used.
            InitializeComponent();
        }
    }
}
