/*
 * Code-behind for a XAML view, compiled at build time, that extends TimeRangeFilter and adds
 * markup from its XAML.
 */
using Elvaren.Mobile.Controls.Filters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRangeFilterDataTemplate : TimeRangeFilter
    {
        public TimeRangeFilterDataTemplate()
        {
            // Creates the XAML-declared elements; it must run in the constructor before anything
            // touches them.
            InitializeComponent();
        }
    }
}
