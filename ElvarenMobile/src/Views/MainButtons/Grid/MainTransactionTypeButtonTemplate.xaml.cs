/*
 * Code-behind for another TransparentGrid subclass; all of its visual content is declared in the
 * matching compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Grid
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTransactionTypeButtonTemplate : Elvaren.Mobile.Controls.TransparentGrid
    {
        public MainTransactionTypeButtonTemplate()
        {
            // Must run in the constructor so that the XAML-defined elements exist once the
            // template is created.
            InitializeComponent();
        }
    }
}
