namespace Elvaren.Mobile.Resources.Fonts
{
    /// <summary>
    /// Font families shipped with the app; the icon font takes a Styles suffix.
    /// </summary>
    public static class Resource
    {
        public const string FontAwesomeFontFamily = "FontAwesome";
    }
}
