/*
 * Page code-behind that passes the injected event aggregator to its base page class.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;

namespace Elvaren.Mobile.Views
{
    public partial class TransactionFilterPage : RbContentPage
    {
        public TransactionFilterPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
