/*
 * Code-behind for a StackLayout whose children are declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.MainButtons.Grid
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainGridButtonContentTemplate : StackLayout
    {
        public MainGridButtonContentTemplate()
        {
            // Creates the XAML-declared children; without this call the layout stays empty.
            InitializeComponent();
        }
    }
}
