namespace Elvaren.Mobile.Services.Base.Interfaces
{
    /// <summary>
    /// Keeps a namespace that files import; nothing else lives here yet.
    /// </summary>
    internal static class ServicesBaseInterfacesNamespace
    {
    }
}
