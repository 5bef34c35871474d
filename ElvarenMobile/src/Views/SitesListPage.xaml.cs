/*
 * Page code-behind that hands the Prism event aggregator to its base page, loads its XAML, then
 * removes any toolbar items.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Extensions;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SitesListPage : RbContentPage
    {
        public SitesListPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();

            // Runs after InitializeComponent, so items from the base constructor or the markup are
            // cleared too.
            if (ToolbarItems.HasAny())
                ToolbarItems.Clear();
        }
    }
}
