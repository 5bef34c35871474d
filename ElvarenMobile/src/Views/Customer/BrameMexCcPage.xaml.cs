/*
 * XAML page whose constructor passes the event aggregator to its base page.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Customer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BrameMexCcPage : RbContentPage
	{
		public BrameMexCcPage(IEventAggregator eventAggregator) : base(eventAggregator)
		{
			// Builds the compiled XAML controls once base construction has finished.
			InitializeComponent();
		}
	}
}
