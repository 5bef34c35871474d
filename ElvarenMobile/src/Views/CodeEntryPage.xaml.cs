/*
 * A popup page that puts keyboard focus on its code entry field each time it appears.
 */
using Rg.Plugins.Popup.Pages;

namespace Elvaren.Mobile.Views
{
    public partial class CodeEntryPage : PopupPage
    {
        public CodeEntryPage()
        {
            this.InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Focusing here rather than in the constructor refocuses the field whenever the popup
            // is shown again.
            this.codeEntry.Focus();
        }
    }
}
