/*
 * Popup page whose content is built by InitializeComponent from its paired XAML markup.
 */
using Rg.Plugins.Popup.Pages;

namespace Elvaren.Mobile.Views
{
    public partial class FormPopupPage : PopupPage
    {
        public FormPopupPage()
        {
            InitializeComponent();
        }
    }
}
