/*
 * Supplies DateTimeRangeFilter with a XAML layout, loaded once when the constructor runs; no
 * behavior is added.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elvaren.Mobile.Controls.Filters;

namespace Elvaren.Mobile.Views.Templates.Filters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DateTimeRangeFilterDataTemplate : DateTimeRangeFilter
	{
		public DateTimeRangeFilterDataTemplate()
		{
			InitializeComponent();
		}
	}
}
