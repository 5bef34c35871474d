/*
 * Maps transaction and operation modes to glyph strings of the icon font and to theme colours, so
 * views can show a mode without switches of their own. Each method is a plain switch whose default
 * branch covers the last mode and any value outside the enum.
 */
using Elvaren.Mobile.Helpers;
using Xamarin.Forms;

namespace Elvaren.Mobile.Common
{
    /// <summary>
    /// Glyphs (MaterialFont) and colours of the transaction and operation modes.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Loan, Service and Inspection each have a glyph; Default and any undefined value fall to
        /// the last one.
        /// </summary>
        public static string GetIcon(this TransactionMode mode)
        {
            switch (mode)
            {
                case TransactionMode.Loan:
                    return "\uF4E1";
                case TransactionMode.Service:
                    return "\uF5A2";
                case TransactionMode.Inspection:
                    return "\uF14E";
                default:
                    return "\uF133";
            }
        }

        /// <summary>
        /// The outlined glyph marks an operation in the history; the filled one a button.
        /// </summary>
        public static string GetIcon(this OperationMode mode, bool outlined)
        {
            // Complete and any undefined value use the last pair of glyphs.
            switch (mode)
            {
                case OperationMode.Start:
                    return outlined ? "\uF40D" : "\uF40A";
                case OperationMode.Update:
                    return outlined ? "\uFC92" : "\uF3EB";
                case OperationMode.Cancel:
                    return outlined ? "\uF15A" : "\uF159";
                default:
                    return outlined ? "\uF5E1" : "\uF5E0";
            }
        }

        /// <summary>
        /// Start, Update and Cancel take the success, info and error colours; Complete and any
        /// other value take the accent colour, all read from AppResourceHelper.
        /// </summary>
        public static Color GetColor(this OperationMode mode)
        {
            switch (mode)
            {
                case OperationMode.Start:
                    return AppResourceHelper.SuccessColor;
                case OperationMode.Update:
                    return AppResourceHelper.InfoColor;
                case OperationMode.Cancel:
                    return AppResourceHelper.ErrorColor;
                default:
                    return AppResourceHelper.AccentColor;
            }
        }
    }
}
