/*
 * XAML page code-behind that hands the Prism event aggregator to its base page.
 */
namespace Elvaren.Mobile.Views {
    using Prism.Events;
    
    
    public partial class TransactionDetailsPage : global::Elvaren.Mobile.Controls.RbContentPage {
        
        public TransactionDetailsPage(IEventAggregator eventAggregator) : base(eventAggregator) {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
