/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BareItemDataTemplate : ContentView
    {
        public BareItemDataTemplate()
        {
            // Builds the XAML-declared children, which are not available until this runs.
            InitializeComponent();
        }
    }
}
