namespace Elvaren.Mobile.Behaviors
{
    /// <summary>
    /// Keeps a namespace that files import; nothing else lives here yet.
    /// </summary>
    internal static class BehaviorsNamespace
    {
    }
}
