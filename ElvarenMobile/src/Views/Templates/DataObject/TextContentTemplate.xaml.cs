/*
 * Handles taps on a text field template by taking the tapped FieldValue and opening the email
 * composer, phone dialer or browser for its value. An action runs only when the value passes the
 * matching validator and the field's presentation type agrees; any exception from these calls is
 * reported through AppCenterHelper instead of propagating.
 */
using System;
using System.Collections.Generic;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Validations;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.ViewModels;

using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.DataObject
{
    public partial class TextContentTemplate : StackLayout
    {
        public TextContentTemplate()
        {
            InitializeComponent();
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Taps without a FieldValue parameter, or with a null or empty value, are ignored.
            if (!(e is TappedEventArgs tappedEvent)) return;
            if (!(tappedEvent.Parameter is FieldValue fieldValue)) return;
            string value = fieldValue.Value?.ToString();
            if (string.IsNullOrEmpty(value)) return;
            try
            {
                // Both checks must hold, so a valid email in a PhoneNo field does nothing.
                if (Validators.IsEmail(value) && fieldValue.FieldType == UiPresentation.Email)
                {
                    await Email.ComposeAsync(new EmailMessage { To = new List<string> { value } });
                    return;
                }
                if (Validators.IsPhoneNumber(value) && fieldValue.FieldType == UiPresentation.PhoneNo)
                {
                    PhoneDialer.Open(value);
                    return;
                }
                if (Validators.IsUrl(value) && fieldValue.FieldType == UiPresentation.Url)
                {
                    // No match among the three cases leaves the tap without effect.
                    await Browser.OpenAsync(value);
                }
            }
            catch (Exception exception)
            {
                // Being async void, rethrowing here would be unobserved, so errors are only
                // tracked.
                await AppCenterHelper.TrackErrorAsync(exception);
            }
        }
    }
}
