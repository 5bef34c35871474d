/*
 * Runs a barcode scanner only while the page is visible and lets the user switch the camera light,
 * using the device flashlight API on iOS and the scanner's own torch on other platforms.
 */
using System;
using System.Threading.Tasks;
using Elvaren.Mobile.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage
    {
        /// <summary>
        /// Starts false, so the first toggle asks for the light to turn on.
        /// </summary>
        private bool _isFlashOn;

        public ScannerPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            // Scanning stops before the base handler runs, so the camera is released while the
            // page is hidden.
            zxing.IsScanning = false;
            
            base.OnDisappearing();
        }

        private async void OnFlashButtonToggled(object sender, EventArgs e)
        {
            // The flag is flipped before the platform call so ToggleFlashIos reads the new state.
            _isFlashOn = !_isFlashOn;
            
            flashToggleButton.Text = _isFlashOn ? "\uf244" : "\uf245";

            if (Device.RuntimePlatform == Device.iOS)
            {
                await ToggleFlashIos();
            }
            else
            {
                zxing.ToggleTorch();
            }
        }

        private async Task ToggleFlashIos()
        {
            try
            {
                if (_isFlashOn)
                    await Flashlight.TurnOnAsync();
                else
                    await Flashlight.TurnOffAsync();
            }
            catch (Exception ex)
            {
                // Failures are reported rather than rethrown, and the flag keeps its flipped
                // value.
                await AppCenterHelper.TrackErrorAsync(ex, null, null, ("Message: ", ex.Message));
            }
        }
    }
}
