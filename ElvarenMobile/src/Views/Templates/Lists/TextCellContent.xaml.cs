/*
 * Code-behind for a TransparentGrid subclass whose content is declared wholly in compiled XAML,
 * with no added logic.
 */
using Elvaren.Mobile.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextCellContent : TransparentGrid
    {
        public TextCellContent()
        {
            InitializeComponent();
        }
    }
}
