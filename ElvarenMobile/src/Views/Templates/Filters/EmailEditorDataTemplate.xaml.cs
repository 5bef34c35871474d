/*
 * Derives from EntryComponent to give it a XAML layout; the constructor loads that markup and adds
 * nothing else.
 */
using Elvaren.Mobile.Controls.Components;
using Elvaren.Mobile.Controls.Components.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Filters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmailEditorDataTemplate : EntryComponent
	{
		public EmailEditorDataTemplate()
		{
			// Children named in the XAML are unset until this returns.
			InitializeComponent();
		}
	}
}
