// Stand-in for Xamarin.Forms.GoogleMaps (not served here): a renderer-less map view that keeps its pins, selected
// pin and visible region. SendPinClicked is where a person's tap on a pin comes in (the screen host).
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public class Map : View
    {
        public static readonly BindableProperty SelectedPinProperty =
            BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(Map), defaultBindingMode: BindingMode.TwoWay);

#pragma warning disable CS0067 // no taps on the map itself come in
        public event EventHandler<MapClickedEventArgs> MapClicked;
#pragma warning restore CS0067

        public event EventHandler<PinClickedEventArgs> PinClicked;

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public Pin SelectedPin
        {
            get => (Pin)GetValue(SelectedPinProperty);
            set => SetValue(SelectedPinProperty, value);
        }

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan, bool animate = true)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }

        /// <summary>
        /// A tap on a pin: handlers run first; unless one sets Handled, the pin becomes the selected pin.
        /// </summary>
        public void SendPinClicked(Pin pin)
        {
            var args = new PinClickedEventArgs(pin);
            PinClicked?.Invoke(this, args);
            if (!args.Handled)
            {
                SelectedPin = pin;
            }
        }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Position point)
        {
            Point = point;
        }

        public Position Point { get; }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin pin)
        {
            Pin = pin;
        }

        public Pin Pin { get; }

        public bool Handled { get; set; }
    }

    public enum PinType
    {
        Generic
    }

    public class Pin
    {
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public PinType Type { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public object Tag { get; set; }
    }

    public class BitmapDescriptor
    {
        internal BitmapDescriptor()
        {
        }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor DefaultMarker(Color color) => new BitmapDescriptor();
    }

    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        private const double MetersPerKilometer = 1000;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public double Kilometers => Meters / MetersPerKilometer;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * MetersPerKilometer);
    }

    /// <summary>
    /// A region around a centre, in degrees of latitude and longitude (one degree of latitude is about 111.32 km).
    /// </summary>
    public sealed class MapSpan
    {
        private const double KilometersPerDegree = 111.32;

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            var latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
            return new MapSpan(center, latitudeDegrees, latitudeDegrees / LongitudeScale(center));
        }

        /// <summary>
        /// Zoom level z shows 360 / 2^z degrees of longitude across; the latitude span follows at the centre's latitude.
        /// </summary>
        public MapSpan WithZoom(double zoom)
        {
            var longitudeDegrees = 360 / Math.Pow(2, zoom);
            return new MapSpan(Center, longitudeDegrees * LongitudeScale(Center), longitudeDegrees);
        }

        private static double LongitudeScale(Position center)
            => Math.Max(Math.Cos(center.Latitude * Math.PI / 180), 0.01);
    }
}
