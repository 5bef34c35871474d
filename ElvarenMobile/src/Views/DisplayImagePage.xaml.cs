/*
 * Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using Elvaren.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    public partial class DisplayImagePage : ContentPage
    {
        public DisplayImagePage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();                      
        }
    }
}
