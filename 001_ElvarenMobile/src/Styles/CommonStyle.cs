using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Styles
{
    [XamlFilePath("Resources\\Styles\\CommonStyle.xaml")]
    public partial class CommonStyle : ResourceDictionary
    {
        public CommonStyle()
        {
            // Adds the colours, styles and overlay template (CommonStyle.InitializeComponent.cs);
            // without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
