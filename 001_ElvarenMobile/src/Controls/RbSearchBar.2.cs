using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// Adds nothing to SearchBar; it exists only as its own type.
    /// </summary>
    public class RbSearchBar : SearchBar
    {
        public RbSearchBar()
        {
        }
    }
}
