using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Interfaces.Behaviors;
using Elvaren.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataObjectDetailsPage : RbContentPage
    {
        /// <summary>
        /// Everything visible is declared in the XAML; the constructor only builds it, with
        /// bindings resolved against the page's view model.
        /// </summary>
        public DataObjectDetailsPage()
        {
            InitializeComponent();
        }

    }
}
