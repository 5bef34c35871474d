namespace Elvaren.Mobile.Common
{
    /// <summary>
    /// Shared constants; the app-wide ones live in Elvaren.Mobile.Constants.
    /// </summary>
    public static class Constants
    {
    }
}
