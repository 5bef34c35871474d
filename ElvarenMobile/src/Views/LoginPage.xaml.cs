/*
 * Login page that hands the event aggregator to its base page, then builds its declared XAML
 * layout.
 */
namespace Elvaren.Mobile.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class LoginPage : global::Elvaren.Mobile.Controls.RbContentPage {
        public LoginPage(Prism.Events.IEventAggregator eventAggregator) : 
                base(eventAggregator) {
            // Loads the XAML-defined controls; they do not exist before this call.
            this.InitializeComponent();
        }
    }
}
