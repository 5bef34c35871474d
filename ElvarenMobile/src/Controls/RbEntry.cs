/*
 * Extends Entry with one bindable flag, IsKeyboardEnabled, and adds no other behavior.
 */
using Elvaren.Mobile.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls
{
    public class RbEntry : Entry
    {
        #region IsKeyboardEnabled
        /// <summary>
        /// Defaults to true and binds two-way, so a value set on the control flows back to its
        /// bound source.
        /// </summary>
        public static readonly BindableProperty IsKeyboardEnabledProperty = BindableProperty.Create(nameof(IsKeyboardEnabled), typeof(bool), typeof(RbEntry), true, BindingMode.TwoWay);

        public bool IsKeyboardEnabled
        {
            get => (bool)GetValue(IsKeyboardEnabledProperty);
            set => SetValue(IsKeyboardEnabledProperty, value);
        }
        #endregion

        public RbEntry() : base()
        {
        }
    }
}
