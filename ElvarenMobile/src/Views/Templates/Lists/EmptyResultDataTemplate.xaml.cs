/*
 * Keeps the subtitle of the empty-result list template visible only while the bindable HasFilter
 * flag is true, toggling it from the property's change callback.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Lists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyResultDataTemplate
    {
        /// <summary>
        /// Defaults to false, and the callback runs only on an actual change, so the subtitle keeps
        /// its XAML visibility until HasFilter first becomes true.
        /// </summary>
        public static readonly BindableProperty HasFilterProperty = BindableProperty.Create(nameof(HasFilter), typeof(bool), typeof(EmptyResultDataTemplate), false, BindingMode.TwoWay, propertyChanged: OnHasFilterChanged);

        public EmptyResultDataTemplate()
        {
            InitializeComponent();
        }

        public bool HasFilter
        {
            get { return (bool)GetValue(HasFilterProperty); }
            set { SetValue(HasFilterProperty, value); }
        }

        private static void OnHasFilterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is not EmptyResultDataTemplate template)
                return;

            // The property is declared as bool, so this cast holds.
            template.subtitle.IsVisible = (bool)newValue;
        }
    }
}
