using Prism.Navigation;

namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// An entry of the app menu: its icon glyph, title and the page it opens.
    /// </summary>
    public class MenuItemModel
    {
        public string IconImageSource { get; set; }
        public string Title { get; set; }
        public string Page { get; set; }
        public INavigationParameters Parameters { get; set; }
    }
}
