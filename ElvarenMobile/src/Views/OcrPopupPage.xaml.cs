/*
 * Popup page whose search button is enabled only while the code entry holds non-empty text.
 */
using Rg.Plugins.Popup.Pages;

namespace Elvaren.Mobile.Views
{
    public partial class OcrPopupPage : PopupPage
    {
        public OcrPopupPage()
        {
            InitializeComponent();
            // Sets the starting state before any edit; null text disables it.
            searchButton.IsEnabled = !string.IsNullOrEmpty(codeEntry.Text);
        }

        private void OnTextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            searchButton.IsEnabled = !string.IsNullOrEmpty(e.NewTextValue);
        }
    }
}
