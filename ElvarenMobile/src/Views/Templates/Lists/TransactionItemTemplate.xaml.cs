/*
 * Code-behind for a Xamarin.Forms content view whose layout is defined in XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionItemTemplate : ContentView
    {
        public TransactionItemTemplate()
        {
            // Builds the XAML-declared child elements; they don't exist until this call returns.
            InitializeComponent();
        }
    }
}
