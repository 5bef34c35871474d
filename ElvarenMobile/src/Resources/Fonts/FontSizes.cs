namespace Elvaren.Mobile.Resources.Fonts
{
    /// <summary>
    /// Icon sizes in device-independent units.
    /// </summary>
    public static class FontSizes
    {
        public const int Small = 20;
    }
}
