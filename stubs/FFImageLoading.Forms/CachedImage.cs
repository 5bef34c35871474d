// Stand-in for FFImageLoading.Forms (Xamarin.FFImageLoading.Forms, not served here): the app's XAML only declares
// the namespace, so one plain image type makes it exist.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}
