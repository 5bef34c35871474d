namespace Elvaren.Mobile.Common.Data
{
    /// <summary>
    /// Keeps the namespace that form view models import; nothing else lives here yet.
    /// </summary>
    internal static class DataNamespace
    {
    }
}
