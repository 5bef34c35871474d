/*
 * Drives a bottom drawer over a fading backdrop: an item tap toggles the drawer, dragging slides
 * it, and a backdrop tap closes it. OpenDrawer and CloseDrawer run the fade and slide animations
 * together, then set the backdrop's input transparency so it only catches taps while the drawer is
 * open.
 */
using Xamarin.Forms;


namespace Elvaren.Mobile.Views
{
    public partial class MainReportPage : ContentPage
    {

        double _lastPanY;
        uint _duration = 150;


        /// <summary>
        /// Resting Y offset of the open drawer, 20 on Android and 60 elsewhere.
        /// </summary>
        double _openY = Device.RuntimePlatform == Device.Android ?
            20 : 60;

        bool _isBackdropTapEnabled = true;

        public MainReportPage()
        {
            InitializeComponent();
        }

        async void Backdrop_Tapped(object sender, System.EventArgs e)
        {
            if (_isBackdropTapEnabled)
                await CloseDrawer();
        }

        async void BottomDrawer_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Dragging
            if (e.StatusType == GestureStatus.Running)
            {
                // Backdrop taps are ignored during a drag and re-enabled only after the snap
                // animation below finishes.
                _isBackdropTapEnabled = false;
                _lastPanY = e.TotalY;
                // Only downward drags move the drawer; upward movement leaves it where it is.
                if (e.TotalY > 0)
                    BottomDrawer.TranslationY = _openY + e.TotalY;
            }

            // Drag ended
            else if (e.StatusType == GestureStatus.Completed)
            {
                // A release under 300 snaps back open, for example 120 reopens while 350 closes.
                if (_lastPanY < 300)
                    await OpenDrawer();
                else
                    await CloseDrawer();
                _isBackdropTapEnabled = true;
            }
        }

        async void Item_Tapped(object sender, System.EventArgs e)
        {
            // A backdrop opacity of 0 means the drawer is closed.
            if (Backdrop.Opacity == 0)
                await OpenDrawer();
            else
                await CloseDrawer();
        }

        async System.Threading.Tasks.Task OpenDrawer()
        {
            if (ServicesCollection.SelectedItem == null)
                return;

            // Animate
            await System.Threading.Tasks.Task.WhenAll(
                Backdrop.FadeTo(1, _duration, null),
                BottomDrawer.TranslateTo(0, _openY, _duration, Easing.SinIn)
                );

            // Update states so the user can dismiss the drawer by
            // tapping on the backdrop
            Backdrop.InputTransparent = false;
        }

        async System.Threading.Tasks.Task CloseDrawer()
        {
            // Animate
            await System.Threading.Tasks.Task.WhenAll(
                Backdrop.FadeTo(0, _duration, null),
                BottomDrawer.TranslateTo(0, 360, _duration, Easing.SinIn)
                );

            // Update states so the user can tap on underlying
            // items
            Backdrop.InputTransparent = true;
            // With the selection cleared, OpenDrawer returns early until another item is selected.
            ServicesCollection.SelectedItem = null;
        }
    }

}
