/*
 * Shows a Message as a community-toolkit snack bar whose colour and duration come from the
 * message's log level and whose white text is the message. One action button either does nothing
 * or runs the caller's function. A null page makes the method return a null task.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Xamarin.CommunityToolkit.Extensions;

namespace Elvaren.Mobile.Extensions
{
    public static class SnackBarExtensions
    {
        public static Task<bool> DisplaySnackBarAsync(this Xamarin.Forms.Page page, Message message, Func<Task> action = null)
        {
            // Messages over 30 characters get 30 units of top and bottom padding instead of 20,
            // and message.Text must be non-null or reading Length throws.
            var actionOptions = new Xamarin.CommunityToolkit.UI.Views.Options.SnackBarActionOptions
            {
                ForegroundColor = Xamarin.Forms.Color.White,
                Padding = message.Text.Length > 30
                    ? new Xamarin.Forms.Thickness(0, 30, 20, 30)
                    : new Xamarin.Forms.Thickness(0, 20, 20, 20)
            };

            if (action == null)
            {
                // Without an action the button reads OK and its action completes at once; with
                // one, it reads Display and runs the given function.
                actionOptions.Action = () => Task.CompletedTask;
                actionOptions.Text = AppResources.Ok.ToUpperInvariant();
            }
            else
            {
                actionOptions.Action = action;
                actionOptions.Text = AppResources.Display.ToUpperInvariant();
            }

            var options = new Xamarin.CommunityToolkit.UI.Views.Options.SnackBarOptions
            {
                BackgroundColor = GetColor(message.Type),
                Duration = GetDuration(message.Type),
                Actions = new[] { actionOptions },
                MessageOptions = new Xamarin.CommunityToolkit.UI.Views.Options.MessageOptions
                {
                    Message = message.Text,
                    Foreground = Xamarin.Forms.Color.White
                }
            };

            return page?.DisplaySnackBarAsync(options);
        }

        private static Xamarin.Forms.Color GetColor(LogLevel level)
        {
            // Trace, Debug and Information share the info colour, while None and any value outside
            // the enum fall to the success colour.
            switch (level)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                case LogLevel.Information:
                    return AppResourceHelper.InfoColor;
                case LogLevel.Warning:
                    return AppResourceHelper.WarningColor;
                case LogLevel.Error:
                case LogLevel.Critical:
                    return AppResourceHelper.ErrorColor;
                default:
                    return AppResourceHelper.SuccessColor;
            }
        }

        private static TimeSpan GetDuration(LogLevel level)
        {
            // Only Information messages last 3 seconds; every other level, warnings and errors
            // included, stays for 5.
            switch (level)
            {
                case LogLevel.Information:
                    return TimeSpan.FromSeconds(3);
                default:
                    return TimeSpan.FromSeconds(5);
            }
        }
    }
}
