/*
 * Format checks behind EntryComponent's e-mail, URL and phone fields; null never matches.
 */
using System;
using System.Text.RegularExpressions;

namespace Elvaren.Mobile.Controls.Components.Validations
{
    public static class Validators
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        /// <summary>
        /// An optional +, then six or more characters that start and end with a digit, with spaces,
        /// brackets and hyphens allowed between.
        /// </summary>
        private static readonly Regex PhoneNumberRegex = new Regex(@"^\+?[0-9][0-9 ()\-]{4,}[0-9]$");

        /// <summary>
        /// Only absolute http and https addresses count as URLs.
        /// </summary>
        public static bool IsUrl(string value)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public static bool IsEmail(string value)
        {
            return value != null && EmailRegex.IsMatch(value);
        }

        public static bool IsPhoneNumber(string value)
        {
            return value != null && PhoneNumberRegex.IsMatch(value);
        }
    }
}
