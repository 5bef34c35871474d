/*
 * Popup page with no logic of its own; its content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Pages;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoElementResultPage : PopupPage
    {
        public NoElementResultPage()
        {
            // Loads the XAML-defined content; without this call the popup shows nothing.
            InitializeComponent();
        }
    }
}
