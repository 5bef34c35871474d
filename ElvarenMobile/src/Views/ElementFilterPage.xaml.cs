/*
 * Page that hands its injected Prism event aggregator to the RbContentPage base.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementFilterPage : RbContentPage
    {
        public ElementFilterPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Builds the controls declared in XAML, after the base constructor has run.
            InitializeComponent();
        }
    }
}
