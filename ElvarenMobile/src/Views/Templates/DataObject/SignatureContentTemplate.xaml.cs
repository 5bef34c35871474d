/*
 * Code-behind for a StackLayout whose content is declared in XAML.
 */
namespace Elvaren.Mobile.Views.Templates.DataObject
{
    public partial class SignatureContentTemplate : Xamarin.Forms.StackLayout
    {
        public SignatureContentTemplate()
        {
            // Loads the XAML children; named elements exist only afterwards.
            InitializeComponent();
        }
    }
}
