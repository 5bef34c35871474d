/*
 * Page whose tap handlers open a website, start an email draft or dial one of two numbers through
 * Xamarin.Essentials, passing any exception to AppCenterHelper.TrackErrorAsync.
 */
using System;
using Prism.Events;
using Elvaren.Mobile.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Customer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Ess2AboutPage : RbContentPage
	{
		public Ess2AboutPage(IEventAggregator eventAggregator) : base(eventAggregator)
		{
			InitializeComponent();
		}

		/// <summary>
		/// The handler is async void, so an exception escaping it would reach the synchronization
		/// context; the try/catch wraps the whole call.
		/// </summary>
		private async void OnWebTapped(object sender, EventArgs e)
		{
			try
			{
				await Browser.OpenAsync("https://accounting-firm.example");
			}
			catch (Exception ex)
			{
                await Helpers.AppCenterHelper.TrackErrorAsync(ex);
			}
		}

		private async void OnEmailTapped(object sender, EventArgs e)
		{
			try
			{
				// The subject and body are empty, and only the recipient list is filled.
				await Email.ComposeAsync(new EmailMessage(string.Empty, string.Empty, new[] { "info@accounting-firm.example" }));
			}
			catch (Exception ex)
			{
                await Helpers.AppCenterHelper.TrackErrorAsync(ex);
			}
		}

		private async void OnPhoneNo1Tapped(object sender, EventArgs e)
		{
			try
			{
				// PhoneDialer.Open is synchronous; the handler is async only so the catch can
				// await the error tracking.
				PhoneDialer.Open("0600000000");
			}
			catch (Exception ex)
			{
                await Helpers.AppCenterHelper.TrackErrorAsync(ex);
			}
		}

		private async void OnPhoneNo2Tapped(object sender, EventArgs e)
		{
			try
			{
				PhoneDialer.Open("069000000");
			}
			catch (Exception ex)
			{
                await Helpers.AppCenterHelper.TrackErrorAsync(ex);
			}
		}
	}
}
