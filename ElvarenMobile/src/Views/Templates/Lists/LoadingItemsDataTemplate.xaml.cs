/*
 * Code-behind for a ContentView whose layout lives wholly in its XAML, which is compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingItemsDataTemplate : ContentView
    {
        public LoadingItemsDataTemplate()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }
    }
}
