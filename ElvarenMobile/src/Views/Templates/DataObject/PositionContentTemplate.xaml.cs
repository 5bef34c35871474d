/*
 * Handles taps on this layout by reading a position from the tapped field value and opening it in
 * the map app, reporting errors instead of throwing.
 */
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elvaren.Mobile.Views.Templates.DataObject
{

    public partial class PositionContentTemplate : StackLayout
    {
        public PositionContentTemplate()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            TappedEventArgs args = e as TappedEventArgs;
            if (args == null) return;

            FieldValue item = args.Parameter as FieldValue;
            if (item == null) return;

            try
            {
                // A null NativeValue or null conversion result stops here without opening the map.
                var location = item.NativeValue?.ToString().ConvertToLocation();
                if (location == null)
                    return;

                await Map.OpenAsync(location);
            }
            catch (Exception ex)
            {
                // Errors are reported, not rethrown, because this async void handler has no caller
                // to catch them.
                await AppCenterHelper.TrackErrorAsync(ex);
            }
        }
    }


}
