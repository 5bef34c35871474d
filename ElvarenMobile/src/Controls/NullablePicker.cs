using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// A Picker whose selection may be cleared (no item is null) and whose source may be any
    /// sequence.
    /// </summary>
    public class NullablePicker : Picker
    {
        public new IEnumerable ItemsSource
        {
            get => base.ItemsSource;
            set => base.ItemsSource = value as IList ?? value?.Cast<object>().ToList();
        }
    }
}
