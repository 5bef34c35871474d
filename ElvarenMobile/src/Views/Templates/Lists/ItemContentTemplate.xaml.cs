/*
 * Code-behind for a FlexLayout list item template whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemContentTemplate : FlexLayout
	{
		public ItemContentTemplate ()
		{
			// Builds the child elements declared in the paired XAML file.
			InitializeComponent ();
		}
	}
}
