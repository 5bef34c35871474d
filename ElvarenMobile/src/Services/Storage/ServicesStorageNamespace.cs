namespace Elvaren.Mobile.Services.Storage
{
    /// <summary>
    /// Keeps a namespace that files import; nothing else lives here yet.
    /// </summary>
    internal static class ServicesStorageNamespace
    {
    }
}
