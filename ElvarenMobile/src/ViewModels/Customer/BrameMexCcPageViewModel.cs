/*
 * Shows customer centers as pins on a map, along with the details of one selected center. On each
 * navigation to the page, centers are read from a bundled JSON file and added as pins, each
 * carrying its center in Tag. Once that completes, the center nearest the device's last known
 * location is selected and the map zooms to it. Tapping a pin selects its center and tapping the
 * map clears the selection. The commands hand the selected center's address, email or phone number
 * to the platform maps, mail and dialer apps.
 */
using Prism.Commands;
using Prism.Navigation;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Common.DynamicRequest;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.FileService;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.GoogleMaps;
using static Elvaren.Mobile.Common.Constants;
using Location = Xamarin.Essentials.Location;
using CustomerCenter = Elvaren.Mobile.Models.CustomerCenter;
using Pin = Xamarin.Forms.GoogleMaps.Pin;
using Map = Xamarin.Forms.GoogleMaps.Map;
using Prism.Services;

namespace Elvaren.Mobile.ViewModels.Customer
{
    public class BrameMexCcPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        private Map _map;

        /// <summary>
        /// The selected center, null when nothing is selected; the three commands read its fields
        /// and rely on it being set.
        /// </summary>
        private CustomerCenter _customerCenter;
        private const string _customerCentersFile = "evrilix_cc.json";

        private readonly IFileReaderService _fileReader;

        #endregion

        #region --- Public members ---

        public Map Map
        {
            get => _map;
            set => SetProperty(ref _map, value);
        }

        public CustomerCenter CustomerCenter
        {
            get => _customerCenter;
            set => SetProperty(ref _customerCenter, value);
        }

        public DelegateCommand OpenMapsCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteOpenMapsCommand(), LoadingType.PageBusy);
        });

        public DelegateCommand OpenEmailCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteOpenEmailCommand(), LoadingType.PageBusy);
        });

        public DelegateCommand OpenPhoneCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteOpenPhoneCommand(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public BrameMexCcPageViewModel(IAppServicesFacade appServicesFacade, IFileReaderService fileReader, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            _fileReader = fileReader;

            Title = AppResources.CustomerCenters;

            Map = new Map();

            // Tapping empty map space clears the selected center.
            Map.MapClicked += (sender, e) =>
            {
                CustomerCenter = null;
            };

            Map.PinClicked += (sender, e) =>
            {
                if (e.Pin == null)
                {
                    return;
                }

                // SetCustomerCenter copies the pin's position into the center's Latitude and
                // Longitude before it is bound.
                CustomerCenter = SetCustomerCenter(e.Pin);

                // Right after the tap the pin's label and address are nulled and the pin is
                // deselected, though they were created as empty strings.
                e.Pin.Label = null;
                e.Pin.Address = null;

                Map.SelectedPin = null;
            };
        }

        #endregion

        #region --- Overrides ---

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The continuation runs only when the task returned by RunSafe ran to completion; the
            // location step, which reads the pins and moves the map, is then run on the main
            // thread.
            await RunSafe(CreateMapPins(), LoadingType.PageBusy).ContinueWith(async (task) =>
            {
                await RunSafe(MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    await InitLocation();
                }), LoadingType.PageBusy);
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        #endregion

        #region --- Private helpers ---

        private async Task ExecuteOpenMapsCommand()
        {
            var options = new MapLaunchOptions
            {
                Name = CustomerCenter.Address,
                NavigationMode = Xamarin.Essentials.NavigationMode.Driving
            };

            // The center's Address becomes the place name and driving directions are requested to
            // its Position.
            await Xamarin.Essentials.Map.OpenAsync(CustomerCenter.Position.Latitude, CustomerCenter.Position.Longitude, options);
        }

        private async Task ExecuteOpenEmailCommand()
        {
            // EmailMessage takes subject, body and recipients here; subject and body are left
            // empty so only the recipient is filled in.
            var message = new EmailMessage(string.Empty, string.Empty, CustomerCenter.Email);

            await Email.ComposeAsync(message);
        }

        /// <summary>
        /// PhoneDialer.Open is synchronous, so a completed task is returned to fit RunSafe.
        /// </summary>
        private Task ExecuteOpenPhoneCommand()
        {
            PhoneDialer.Open(CustomerCenter.PhoneNo);

            return Task.CompletedTask;
        }

        private async Task CreateMapPins()
        {
            // A null result from the reader adds no pins; new pins are appended to any already on
            // the map.
            var customerCenters = await _fileReader.ReadJsonFileAsync<IEnumerable<CustomerCenter>>(_customerCentersFile);

            foreach (var customerCenter in customerCenters ?? Enumerable.Empty<CustomerCenter>())
            {
                // Tag holds the center so pin taps and InitLocation can get it back.
                Map.Pins.Add(new Pin
                {
                    Tag = customerCenter,
                    Address = string.Empty,
                    Label = string.Empty,
                    Type = PinType.Generic,
                    Icon = BitmapDescriptorFactory.DefaultMarker(AppResourceHelper.SecondaryColor),
                    Position = customerCenter.Position
                });
            }
        }

        private async Task InitLocation()
        {
            var location = await Geolocation.GetLastKnownLocationAsync();
            if (location != null)
            {
                // Nearest-pin search: the first pin seeds the minimum and later pins replace it
                // only when strictly closer, so ties keep the earlier pin; distances of 12, 5 and
                // 5 km pick the second pin.
                double minDistance = 0;
                Pin minDistanceLocationPin = null;

                foreach (var pin in Map.Pins)
                {
                    var distance = Location.CalculateDistance(location, new Location(pin.Position.Latitude, pin.Position.Longitude), DistanceUnits.Kilometers);

                    if (minDistanceLocationPin == null)
                    {
                        minDistance = distance;
                        minDistanceLocationPin = pin;
                    }
                    else
                    {
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            minDistanceLocationPin = pin;
                        }
                    }
                }

                // Null only when the map has no pins, in which case the selection and map view
                // stay as they were.
                if (minDistanceLocationPin != null)
                {
                    // Unlike a pin tap, this selection does not copy the pin position into
                    // Latitude and Longitude.
                    CustomerCenter = (CustomerCenter)minDistanceLocationPin.Tag;

                    // Centres on the chosen pin using a 100 km span, then zoom 16, with animation.
                    Map.MoveToRegion(MapSpan.FromCenterAndRadius(minDistanceLocationPin.Position, Distance.FromKilometers(100.00)).WithZoom(16), true);
                }
            }
            else
            {
                // Without a last known location, the first pin's center is selected instead of the
                // nearest.
                var pin = Map.Pins.FirstOrDefault();

                CustomerCenter = (CustomerCenter)pin.Tag;

                Map.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromKilometers(100.00)).WithZoom(16), true);
            }
        }

        private CustomerCenter SetCustomerCenter(object obj)
        {
            // Anything that is not a pin tagged with a CustomerCenter yields null, which clears
            // the selection.
            var pin = obj as Pin;

            if (!(pin?.Tag is CustomerCenter customerCenter))
            {
                return null;
            }

            customerCenter.Latitude = pin.Position.Latitude;
            customerCenter.Longitude = pin.Position.Longitude;

            return customerCenter;
        }

        #endregion
    }
}
