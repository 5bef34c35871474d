/*
 * Puts a XAML layout on DateRangeFilter; the constructor only loads that markup and adds no
 * behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elvaren.Mobile.Controls.Filters;

namespace Elvaren.Mobile.Views.Templates.Filters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DateRangeFilterDataTemplate : DateRangeFilter
	{
		public DateRangeFilterDataTemplate()
		{
			// Builds the child views declared in XAML.
			InitializeComponent();
		}
	}
}
