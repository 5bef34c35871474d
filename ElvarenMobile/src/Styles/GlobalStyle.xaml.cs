/*
 * Defines a resource dictionary whose entries come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GlobalStyle : Xamarin.Forms.ResourceDictionary
	{
		public GlobalStyle ()
		{
			// Without this call the dictionary holds none of the XAML-declared entries.
			InitializeComponent ();
		}
	}
}
