/*
 * Exceptions the services raise. The no-connection and malformed-property-value exceptions take
 * their text from the app resources. The sign-in and sign-out failures carry a message supplied by
 * the caller, and sign-in failures can also wrap the causing exception.
 */
using System;
using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.Services.Exceptions
{
    public class NotConnectedException : Exception
    {
        public NotConnectedException() : base(AppResources.NoConnectionMessage)
        {
        }
    }

    public class LoginException : Exception
    {
        public LoginException(string message) : base(message)
        {
        }

        public LoginException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class LogoutException : Exception
    {
        public LogoutException(string message) : base(message)
        {
        }
    }

    public class MalformedDataPropertyValueException : Exception
    {
        public MalformedDataPropertyValueException() : base(AppResources.ErrorFileNotOpened)
        {
        }
    }
}
