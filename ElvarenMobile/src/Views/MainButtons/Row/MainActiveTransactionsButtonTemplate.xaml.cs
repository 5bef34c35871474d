/*
 * Code-behind for a grid whose layout lives in XAML markup compiled at build time.
 */
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Row
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainActiveTransactionsButtonTemplate
    	: TransparentGrid
    {
        public MainActiveTransactionsButtonTemplate()
        {
            // Builds the child views declared in the markup.
            InitializeComponent();
        }
    }
}
