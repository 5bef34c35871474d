/*
 * A ContentView built wholly from XAML markup, which the constructor loads, with no other
 * code-behind logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Form
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GroupedFieldDataTemplate : ContentView
	{
		public GroupedFieldDataTemplate()
		{
			InitializeComponent();
		}
	}
}
