/*
 * Derives from Editor without adding members, so it behaves like a plain Editor.
 */
using Elvaren.Mobile.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls
{
    public class RbEditor : Editor
    {
        public RbEditor()
        {
        }
    }
}
