using Elvaren.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace Elvaren.Mobile.Views.Templates.DataObject
{
	public partial class ImageContentTemplate : StackLayout
	{
		public ImageContentTemplate()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			var imageCount = 0;

			// Counting stops at two, since looping only depends on having more than one picture; no
			// source counts as none.
			foreach (var _ in carouselView.ItemsSource ?? new object[0])
			{
				imageCount += 1;

				if (imageCount > 1)
				{
					break;
				}
			}

			carouselView.Loop = imageCount > 1;
		}
	}
}
