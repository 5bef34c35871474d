/*
 * Extensions that wrap a message in snack bar content and publish it on the aggregator's
 * MessageEvent.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;

namespace Elvaren.Mobile.Extensions
{
    public static class EventAggregatorExtensions
    {
        /// <summary>
        /// Shows the message in the snack bar of the page on screen.
        /// </summary>
        public static void BroadcastMessage(this IEventAggregator eventAggregator, Message message)
        {
            // Each call publishes a new SnackBarContent with only Message set.
            eventAggregator.GetEvent<MessageEvent>().Publish(new SnackBarContent { Message = message });
        }

        /// <summary>
        /// Builds the Message from text and level (Information by default) and hands it to the
        /// overload above, so both publish the same way.
        /// </summary>
        public static void BroadcastMessage(this IEventAggregator eventAggregator, string text, LogLevel level = LogLevel.Information)
        {
            eventAggregator.BroadcastMessage(new Message(text, level));
        }
    }
}
