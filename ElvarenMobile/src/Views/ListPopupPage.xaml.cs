/*
 * Popup page whose code-behind only loads its XAML-defined layout.
 */
using Rg.Plugins.Popup.Pages;

namespace Elvaren.Mobile.Views
{
    public partial class ListPopupPage : PopupPage
    {
        public ListPopupPage() => InitializeComponent();
    }
}
