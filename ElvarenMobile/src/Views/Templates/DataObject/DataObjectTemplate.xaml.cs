/*
 * Frame template whose bindable IsExpanded flag opens or closes an expander declared in its XAML,
 * pushing each new value into it; a tap handler collapses that expander.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.DataObject
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DataObjectTemplate : Frame
	{
		/// <summary>
		/// Binds two-way by default, starts false, and routes every change through
		/// OnExpandedChanged.
		/// </summary>
		public static readonly BindableProperty IsExpandedProperty =
			BindableProperty.Create(
				nameof(IsExpanded),
				typeof(bool),
				typeof(DataObjectTemplate),
				false,
				BindingMode.TwoWay,
				propertyChanged: OnExpandedChanged);

		public bool IsExpanded
		{
			get => (bool)GetValue(IsExpandedProperty);
			set => SetValue(IsExpandedProperty, value);
		}

		public DataObjectTemplate()
		{
			InitializeComponent();
		}

		static void OnExpandedChanged(BindableObject bindable, object oldValue, object newValue)
		{
			DataObjectTemplate template = (DataObjectTemplate)bindable;
			// Needs the expander built by InitializeComponent in the constructor.
			template.expander.IsExpanded = (bool)newValue;
		}

		void ShowLess_Tapped(object sender, EventArgs e)
		{
			// Tapping while already collapsed does nothing.
			if (expander.IsExpanded)
			{
				expander.IsExpanded = false;
			}
		}
	}
}
