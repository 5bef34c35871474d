/*
 * Main menu page using a master-detail layout, with swipe gestures switched off whenever it
 * appears.
 */
using Xamarin.Forms;

namespace Elvaren.Mobile.Views
{
    public partial class MainMenuPage : MasterDetailPage
    {
        public MainMenuPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Stops swiping from opening or closing the master pane.
            IsGestureEnabled = false;
        }
    }
}
