/*
 * Builds a support page that hands the event aggregator to its base page, loads its XAML, then
 * removes any toolbar items.
 */
using Prism.Events;
using Prism.Mvvm;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
	public partial class SupportPage : RbContentPage
	{
		public SupportPage(IEventAggregator eventAggregator) : base(eventAggregator)
		{
			InitializeComponent();

            // This runs after InitializeComponent, so toolbar items added by the XAML or the base
            // constructor are cleared too.
            if (ToolbarItems.HasAny())
                ToolbarItems.Clear();
        }
	}
}
