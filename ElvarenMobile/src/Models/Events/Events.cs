using Elvaren.Mobile.Controls.Components.Base;
using Prism.Events;

namespace Elvaren.Mobile.Models.Events
{
    /// <summary>
    /// Sign-in state changed; the app navigates to Destination when one is given.
    /// </summary>
    public class AuthenticationEvent : PubSubEvent<AuthenticationEventDetails>
    {
    }

    public class AuthenticationEventDetails
    {
        public string Destination { get; set; }
        public bool IsAuthenticated { get; set; }
        public bool ReloadPage { get; set; }
    }

    /// <summary>
    /// Asks for the count of active transactions; answered with a TransactionResponseEvent.
    /// </summary>
    public class TransactionRequestEvent : PubSubEvent
    {
    }

    public class TransactionResponseEvent : PubSubEvent<int>
    {
    }

    public class ToggleScannerEvent : PubSubEvent<bool>
    {
    }

    public class ToggleDrawerEvent : PubSubEvent<bool>
    {
    }

    public class ScannerEvent : PubSubEvent<ScanDetails>
    {
    }

    public class SiteSelectedEvent : PubSubEvent<SiteModel>
    {
    }

    public class FilterEvent : PubSubEvent<TypeFilterParameters>
    {
    }

    /// <summary>
    /// A message for the snack bar of the page on screen.
    /// </summary>
    public class MessageEvent : PubSubEvent<SnackBarContent>
    {
    }

    /// <summary>
    /// Scrolls a form to the component, e.g. the first one with an error.
    /// </summary>
    public class FormScrollEvent : PubSubEvent<BaseComponent>
    {
    }
}
