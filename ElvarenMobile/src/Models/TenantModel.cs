/*
 * Plain data holders for a tenant: its sites, feature switches, contact details, and a resource
 * configuration of colours, images and labels used to style the app.
 */
using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Common;

namespace Elvaren.Mobile.Models
{
    public class TenantModel
    {
        public string Key { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Starts as an empty sequence, so a tenant without sites can still be enumerated without a
        /// null check.
        /// </summary>
        public IEnumerable<SiteModel> Sites { get; set; } = Enumerable.Empty<SiteModel>();
        public bool AllowAnonymousRequests { get; set; }
        public bool HasActiveTransactionsButton { get; set; }
        public bool HasElementListButton { get; set; }
        public bool IsShortFlowEnabled { get; set; }
        public bool IsManualCodeEntryHidden { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string PolicyUrl { get; set; }
        /// <summary>
        /// Starts as an empty configuration object, but its GlobalResources and ClientResources
        /// stay null until they are set.
        /// </summary>
        public ResourceConfigurationModel ResourceConfiguration { get; set; } = new ResourceConfigurationModel();
    }

    public class SiteModel
    {
        public string Key { get; set; }
        public string Name { get; set; }
    }

    public class ResourceConfigurationModel
    {
        public GlobalResourcesModel GlobalResources { get; set; }
        public ClientResourcesModel ClientResources { get; set; }
    }

    public class GlobalResourcesModel
    {
        public string PrimaryColor { get; set; }
        public string SecondaryColor { get; set; }
        public string AccentColor { get; set; }
        public string Logo { get; set; }
    }

    public class ClientResourcesModel
    {
        public string BackgroundImage { get; set; }
        public string OngoingName { get; set; }
        public string ScanName { get; set; }
        public string ListName { get; set; }
        /// <summary>
        /// Nullable, so null means that no lookup type was given.
        /// </summary>
        public CodeLookupType? CodeLookupType { get; set; }
    }
}
