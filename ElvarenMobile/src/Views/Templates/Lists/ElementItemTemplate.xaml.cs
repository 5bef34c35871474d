/*
 * Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementItemTemplate : ContentView
    {
        public ElementItemTemplate()
        {
            // Builds the XAML-defined child views; omitting it leaves the view empty.
            InitializeComponent();
        }
    }
}
