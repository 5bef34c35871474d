/*
 * Carries an HTTP status code and a list of server error messages, and turns them into text for
 * the user. ToString prints the errors as "- " lines and falls back to Message when there are
 * none. GetStatusCodeErrorMessage maps known status codes to localized text prefixed with the
 * code, returns Message for 400, and falls back to ToString otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.Services.Exceptions
{
    public class ApiRequestException : Exception
    {
        public int StatusCode { get; set; }
        /// <summary>
        /// Starts empty so ToString works after the parameterless or message-only constructors.
        /// </summary>
        public IEnumerable<string> Errors { get; set; } = Enumerable.Empty<string>();

        public ApiRequestException() : base() { }
        /// <summary>
        /// The chain runs through the (message, errors) and (message) constructors with a null
        /// message, so Message is the framework's default text.
        /// </summary>
        public ApiRequestException(int statusCode, IEnumerable<string> errors) : this(null, errors)
        {
            StatusCode = statusCode;
            Errors = errors;
        }
        public ApiRequestException(string message, IEnumerable<string> errors) : this(message)
        {
            Errors = errors;
        }
        public ApiRequestException(string message) : base(message) { }
        public ApiRequestException(string message, Exception inner, IEnumerable<string> errors) : base(message, inner)
        {
            Errors = errors;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            // Null Errors are skipped; with no lines written, the result is Message.
            Errors?.ToList().ForEach(error => sb.AppendLine($"- {error}"));
            return sb.Length > 0 ? sb.ToString() : Message;
        }

        public string GetStatusCodeErrorMessage()
        {
            // For 404 this gives the ErrorCode text, then " 404 - ", then the NotFound text.
            var errorCodeMessage = $"{AppResources.ErrorCode} {StatusCode} - ";
            return StatusCode switch
            {
                ErrorStatusCode.BadRequest => Message,
                ErrorStatusCode.Unauthorized => $"{errorCodeMessage}{AppResources.StatusCodeUnauthorized}",
                ErrorStatusCode.Forbidden => $"{errorCodeMessage}{AppResources.StatusCodeForbidden}",
                ErrorStatusCode.NotFound => $"{errorCodeMessage}{AppResources.StatusCodeNotFound}",
                ErrorStatusCode.Conflict => $"{errorCodeMessage}{AppResources.StatusCodeConflict}",
                ErrorStatusCode.TooManyRequests => $"{errorCodeMessage}{AppResources.StatusCodeTooManyRequests}",
                ErrorStatusCode.Error => $"{errorCodeMessage}{AppResources.StatusCodeError}",
                ErrorStatusCode.ServiceUnavailable => $"{errorCodeMessage}{AppResources.StatusCodeServiceUnavailable}",
                _ => ToString(),
            };
        }

        /// <summary>
        /// Fields are const because the switch uses them as case labels.
        /// </summary>
        internal class ErrorStatusCode
        {
            public const int BadRequest = 400;
            public const int Unauthorized = 401;
            public const int Forbidden = 403;
            public const int NotFound = 404;
            public const int Conflict = 409;
            public const int TooManyRequests = 429;
            public const int Error = 500;
            public const int ServiceUnavailable = 503;
        }
    }
}
