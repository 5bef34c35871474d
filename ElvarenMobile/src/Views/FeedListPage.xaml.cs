/*
 * Code-behind for a XAML page that passes the Prism event aggregator to its base page and builds
 * its markup.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    public partial class FeedListPage : RbContentPage
    {
        public FeedListPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Creates the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
