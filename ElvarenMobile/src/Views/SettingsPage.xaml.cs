/*
 * Settings page from compiled XAML that passes the event aggregator to its base page, then removes
 * every toolbar item once the markup has loaded.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : RbContentPage
    {
        public SettingsPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();
            // This runs after InitializeComponent, so items declared in the XAML are cleared too.
            if (ToolbarItems.HasAny())
            {
                ToolbarItems.Clear();
            }
        }
    }
}
