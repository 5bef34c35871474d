namespace Elvaren.Mobile.Common.DynamicRequest
{
    /// <summary>
    /// Keeps the namespace that the BrameMex view models import; nothing else lives here yet.
    /// </summary>
    internal static class DynamicRequestNamespace
    {
    }
}
