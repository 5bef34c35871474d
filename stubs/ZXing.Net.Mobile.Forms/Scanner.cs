// Stand-in for the ZXing.Net.Mobile.Forms package (not served here): there is no camera; the host hands the
// scanner view an image file (host command `scan FILE`), which is decoded (StbImageSharp) and scanned for a
// barcode with the served ZXing.Net.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using StbImageSharp;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool UseNativeScanning { get; set; }

        public bool TryHarder { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        // Two-way, so the page setting IsScanning in code keeps the view model's binding.
        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false, BindingMode.TwoWay);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true, BindingMode.TwoWay);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView));

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView));

        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>There is no torch.</summary>
        public void ToggleTorch()
        {
        }

        /// <summary>
        /// Decodes the PNG/JPEG file as the camera's frame. When scanning and analyzing and a code is found, runs
        /// ScanResultCommand. Returns what was found (null: no code), also when not analyzing.
        /// </summary>
        public Result ScanFile(string imagePath)
        {
            ImageResult image;
            using (var stream = File.OpenRead(imagePath))
            {
                image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            }

            var reader = new BarcodeReaderGeneric
            {
                Options = new DecodingOptions
                {
                    TryHarder = Options?.TryHarder ?? false,
                    PossibleFormats = Options?.PossibleFormats
                }
            };
            var result = reader.Decode(new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32));

            if (result != null && IsScanning && IsAnalyzing && ScanResultCommand?.CanExecute(result) == true)
            {
                ScanResultCommand.Execute(result);
            }

            return result;
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
    }
}
