/*
 * Code-behind for a page whose XAML is compiled at build time; it passes the event aggregator to
 * its base class.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultPage : RbContentPage
    {
        public ResultPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            // Builds the controls declared in the page's XAML; named elements are null until this
            // runs.
            InitializeComponent();
        }
    }
}
