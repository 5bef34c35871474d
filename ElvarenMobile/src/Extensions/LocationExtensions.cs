/*
 * Reads a position from several shapes and writes it as a dictionary with lower-case latitude and
 * longitude keys. ConvertToLocation takes a Location as is, a dictionary or JSON object text with
 * those keys in any letter case, or "lat,lon" text, and retries any other object through its
 * ToString. Missing keys or unparsable text give null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Elvaren.Mobile.Extensions
{
    /// <summary>
    /// A position is stored as { "latitude": …, "longitude": … }; "lat,lon" text is read too.
    /// </summary>
    public static class LocationExtensions
    {
        private const string Latitude = "latitude";
        private const string Longitude = "longitude";

        public static Location ConvertToLocation(this object value)
        {
            switch (value)
            {
                case Location location:
                    return location;
                case IDictionary<string, object> dictionary:
                    return FromDictionary(dictionary);
                // Must come before the plain text case, which would also match; leading whitespace
                // before the brace is allowed.
                case string text when text.TrimStart().StartsWith("{"):
                    return FromDictionary(JsonConvert.DeserializeObject<Dictionary<string, object>>(text));
                case string text:
                    // Example: "52.5, 13.4" gives Location(52.5, 13.4), since NumberStyles.Float
                    // allows the space; three parts or a non-number give null.
                    var parts = text.Split(',');
                    return parts.Length == 2
                        && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                        && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
                        ? new Location(latitude, longitude)
                        : null;
                default:
                    return value == null ? null : ConvertToLocation(value.ToString());
            }
        }

        public static IDictionary<string, object> ConvertToDictionary(this Location location)
        {
            return new Dictionary<string, object>
            {
                { Latitude, location.Latitude },
                { Longitude, location.Longitude }
            };
        }

        private static Location FromDictionary(IDictionary<string, object> dictionary)
        {
            // A case-insensitive copy, so "Latitude" matches too; keys that differ only by case
            // make the copy throw.
            var values = new Dictionary<string, object>(dictionary, StringComparer.OrdinalIgnoreCase);
            return values.TryGetValue(Latitude, out var latitude) && values.TryGetValue(Longitude, out var longitude)
                ? new Location(Convert.ToDouble(latitude, CultureInfo.InvariantCulture), Convert.ToDouble(longitude, CultureInfo.InvariantCulture))
                : null;
        }
    }
}
