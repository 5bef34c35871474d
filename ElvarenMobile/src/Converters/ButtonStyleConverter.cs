/*
 * Picks a button's look from a bound value, returning either a Style or a Color. The value's
 * runtime type is tested in a fixed order: event type model, operation mode, list model, then
 * anything else, including null, which gets the primary style. Binding back is not supported.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class ButtonStyleConverter : IValueConverter
    {
        /// <summary>
        /// The kind of result depends on the input. Button style for a model or list (a cancel or
        /// complete one in the error or success colour), colour for an operation mode; the
        /// fallback is always the primary button style.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Its Mode picks the style, and Start or any mode not listed falls to the primary
            // style.
            if (value is TransactionEventTypeModel eventTypeModel)
            {
                // Cancel and Complete build a new Style on every call. Basing it on the primary
                // style keeps that style's setters and changes only the background.
                return eventTypeModel.Mode switch
                {
                    OperationMode.Update => AppResourceHelper.SecondaryButtonStyle,
                    OperationMode.Cancel => new Style(typeof(Button)) { BasedOn = AppResourceHelper.PrimaryButtonStyle, Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppResourceHelper.ErrorColor } } },
                    OperationMode.Complete => new Style(typeof(Button)) { BasedOn = AppResourceHelper.PrimaryButtonStyle, Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = AppResourceHelper.SuccessColor } } },
                    _ => AppResourceHelper.PrimaryButtonStyle,
                };
            }
            if (value is OperationMode operationMode)
            {
                // For Update the theme is read at conversion time: Dark gives the primary colour,
                // while Light or Unspecified gives the secondary one.
                return operationMode switch
                {
                    OperationMode.Update => Application.Current.RequestedTheme == OSAppTheme.Dark
                        ? AppResourceHelper.PrimaryColor
                        : AppResourceHelper.SecondaryColor,
                    OperationMode.Start or
                        OperationMode.Cancel or
                        OperationMode.Complete => Color.White,
                    _ => AppResourceHelper.PrimaryButtonStyle,
                };
            }
            if (value is TransactionListModel)
            {
                // Any list model gets the secondary style, whatever it holds.
                return AppResourceHelper.SecondaryButtonStyle;
            }

            return AppResourceHelper.PrimaryButtonStyle;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
