/*
 * Code-behind for a ContentView whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TransactionItemContentTemplate : ContentView
{
    public TransactionItemContentTemplate()
    {
        // Builds the XAML-defined content; named elements stay null until this runs.
        InitializeComponent();
    }
}
