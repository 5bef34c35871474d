namespace Elvaren.Mobile.Converters
{
    /// <summary>
    /// Shows a view only while the bound value is set (the view's IsVisible takes NullToBoolConverter's result).
    /// </summary>
    public class NullToVisibilityConverter : NullToBoolConverter { }
}
