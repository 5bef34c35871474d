/*
 * Code-behind for a popup page whose content comes from its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public MessagePage()
        {
            // Builds the XAML-defined content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
