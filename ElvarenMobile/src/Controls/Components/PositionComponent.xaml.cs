/*
 * A form component that keeps a device position as a dictionary, fills it from a single
 * high-accuracy geolocation fix, and can clear it while keeping the previous value as a fallback.
 * GetCurrentPositionAsync writes Position and returns it, or returns OldPosition when no fix
 * arrives; RemoveCurrentPosition moves Position into OldPosition.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls.Components
{
    public partial class PositionComponent : BaseComponent
    {
        /// <summary>
        /// Replaced on each position request; its token is passed to the geolocation call.
        /// </summary>
        private CancellationTokenSource _cts;

        public IDictionary<string, object> Position { get; set; }
        public IDictionary<string, object> OldPosition { get; set; }

        public PositionComponent() : this(null, null)
        {
        }

        public PositionComponent(IFormMediator mediator, DataPropertyModel dataProperty) : base(mediator, dataProperty)
        {
            InitializeComponent();
        }

        public override object GetComponentValue()
        {
            return Position;
        }

        public override void SetComponentValue(object value)
        {
            // A null value, or a conversion that yields null, leaves Position null.
            Position = value?.ConvertToLocation()?.ConvertToDictionary();
        }

        public override ValidationResult Validate(bool displayErrorMessages = true)
        {
            return new ValidationResult();
        }

        public async Task<IDictionary<string, object>> GetCurrentPositionAsync()
        {
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10));

                _cts = new CancellationTokenSource();
                var location = await Geolocation.GetLocationAsync(request, _cts.Token);
                Position = location?.ConvertToDictionary();
            }
            catch (Exception e)
            {
                // Failures propagate only for required properties; otherwise a warning is
                // broadcast and the fallback return applies.
                if (DataPropertyType?.Required == true)
                {
                    throw e;
                }

                _mediator?.AppServiceFacade?.EventAggregator.BroadcastMessage(AppResources.WarnLocationNotSaved, LogLevel.Warning);
            }

            // For example, after RemoveCurrentPosition and then a failed fix, this returns the
            // removed position.
            return Position ?? OldPosition;
        }

        public void RemoveCurrentPosition()
        {
            // Position must be non-null here, since the Dictionary copy constructor throws on
            // null.
            OldPosition = new Dictionary<string, object>(Position);
            Position = null;
        }
    }
}
