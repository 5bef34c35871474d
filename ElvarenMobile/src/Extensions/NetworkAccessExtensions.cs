/*
 * Turns a connectivity state into a user message: only Internet counts as restored, and every
 * other state gives the no-connection warning.
 */
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.Extensions
{
    public static class NetworkAccessExtensions
    {
        public static Message GetMessage(this NetworkAccess access)
        {
            return access == NetworkAccess.Internet
                ? new Message(AppResources.ConnectionRestoredMessage, LogLevel.None)
                : new Message(AppResources.NoConnectionMessage, LogLevel.Warning);
        }
    }
}
