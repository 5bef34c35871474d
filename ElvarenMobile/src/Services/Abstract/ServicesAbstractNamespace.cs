namespace Elvaren.Mobile.Services.Abstract
{
    /// <summary>
    /// Keeps a namespace that files import; nothing else lives here yet.
    /// </summary>
    internal static class ServicesAbstractNamespace
    {
    }
}
