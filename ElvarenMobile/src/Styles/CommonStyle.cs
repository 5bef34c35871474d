using Xamarin.Forms;

namespace Elvaren.Mobile.Styles
{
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
