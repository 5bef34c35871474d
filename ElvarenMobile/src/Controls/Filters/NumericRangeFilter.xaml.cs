/*
 * A Grid control that keeps a two-way bindable OpenRange in sync with the minNum and maxNum text
 * fields. Typing edits the bound range's Min or Max in place, creating a range if none is bound,
 * while assigning a new range writes its bounds back into both fields.
 */
using Elvaren.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls.Filters
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NumericRangeFilter : Grid
	{
		public static readonly BindableProperty RangeProperty = BindableProperty.Create(
			nameof(Range),
			typeof(OpenRange),
			typeof(NumericRangeFilter),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: OnRangeChanged
		);

		public OpenRange Range
		{
			get => (OpenRange)GetValue(RangeProperty);
			set => SetValue(RangeProperty, value);
		}

		public NumericRangeFilter()
		{
			InitializeComponent();

			minNum.TextChanged += OnMinNumChanged;
			maxNum.TextChanged += OnMaxNumChanged;
		}

		private void OnMinNumChanged(object sender, TextChangedEventArgs e)
		{
			if (Range == null)
			{
				// Assigning a new range raises OnRangeChanged, which refills both fields from it.
				// Later edits only mutate this object, so they do not raise it again.
				Range = new OpenRange { Min = e.NewTextValue };
			}
			Range.Min = e.NewTextValue;
		}

		private void OnMaxNumChanged(object sender, TextChangedEventArgs e)
		{
			if (Range == null)
			{
				Range = new OpenRange { Max = e.NewTextValue };
			}
			Range.Max = e.NewTextValue;
		}

		private static void OnRangeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var filter = (NumericRangeFilter)bindable;
			if (!(newValue is OpenRange range))
			{
				return;
			}
			// A null bound gives a null Text, which shows as an empty field.
			filter.minNum.Text = range.Min?.ToString();
			filter.maxNum.Text = range.Max?.ToString();
		}
	}
}
