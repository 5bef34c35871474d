// Stand-in for Xamarin.CommunityToolkit's converters the app declares: list/value emptiness tests and a
// condition over several bool values.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>
    /// The toolkit's enum also has Exact, GreaterThan and LessThan, which its converter checks
    /// against a count; this stub declares only these three.
    /// </summary>
    public enum MultiBindingCondition
    {
        None,
        All,
        Any
    }
}

namespace Xamarin.CommunityToolkit.Converters
{
    public class ListIsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is IEnumerable list && list.GetEnumerator().MoveNext();

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string text ? !string.IsNullOrEmpty(text) : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    public class VariableMultiValueConverter : IMultiValueConverter
    {
        public MultiBindingCondition ConditionType { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var trueCount = values?.Count(v => v is bool b && b) ?? 0;
            switch (ConditionType)
            {
                case MultiBindingCondition.All:
                    return values != null && trueCount == values.Length;
                case MultiBindingCondition.Any:
                    return trueCount > 0;
                default:
                    return trueCount == 0;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
