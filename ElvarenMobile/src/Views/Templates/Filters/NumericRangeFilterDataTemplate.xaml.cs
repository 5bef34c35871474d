/*
 * Wraps NumericRangeFilter in a XAML layout; all behavior stays in the base class, and
 * construction just loads markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elvaren.Mobile.Controls.Filters;

namespace Elvaren.Mobile.Views.Templates.Filters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NumericRangeFilterDataTemplate : NumericRangeFilter
	{
		public NumericRangeFilterDataTemplate()
		{
			InitializeComponent();
		}
	}
}
