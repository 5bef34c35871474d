/*
 * A ContentView whose content is declared entirely in XAML; the constructor just loads it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Form
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FieldDataTemplate : ContentView
	{
		public FieldDataTemplate()
		{
			InitializeComponent();
		}
	}
}
