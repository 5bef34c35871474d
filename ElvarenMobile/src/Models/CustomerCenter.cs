/*
 * A customer center's contact details and map location.
 */
using Newtonsoft.Json;
using Xamarin.Forms.GoogleMaps;

namespace Elvaren.Mobile.Models
{
    public class CustomerCenter
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string PhoneNo { get; set; }
        public string OpenHours { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Built anew on each read from Latitude, then Longitude, and left out of JSON. Missing
        /// coordinates give the position 0, 0.
        /// </summary>
        [JsonIgnore]
        public Position Position => new Position(Latitude, Longitude);
    }
}
