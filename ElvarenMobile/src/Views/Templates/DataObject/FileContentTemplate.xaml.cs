/*
 * Code-behind for a StackLayout whose content is declared in XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.DataObject
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileContentTemplate : StackLayout
    {
        public FileContentTemplate()
        {
            // Creates the XAML-declared child views; the layout stays empty until this runs.
            InitializeComponent();
        }
    }
}
