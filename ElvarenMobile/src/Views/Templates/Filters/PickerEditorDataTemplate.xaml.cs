/*
 * Gives PickerComponent a XAML layout; the constructor only loads it, adding no code of its own.
 */
using Elvaren.Mobile.Controls.Components;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Filters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PickerEditorDataTemplate : PickerComponent
	{
		public PickerEditorDataTemplate()
		{
			// Must run before any child named in the XAML is used.
			InitializeComponent();
		}
	}
}
