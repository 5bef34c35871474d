using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Styles
{
    [XamlFilePath("Resources\\Styles\\CommonStyle.xaml")]
    public partial class CommonStyle : ResourceDictionary
    {
        public CommonStyle()
        {
            // Loads the styles from CommonStyle.xaml; without this call the dictionary stays
            // empty.
            this.InitializeComponent();
        }
    }
}
