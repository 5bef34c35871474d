using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Refit;

namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// Query parameters; Refit sends every public property by its name.
    /// </summary>
    public class OwnerRequestParameters
    {
        public bool IsLimited { get; set; }
        public string OwnerId { get; set; }
    }

    public class FilterRequestParameters : OwnerRequestParameters
    {
        public int Skip { get; set; }
        public int Limit { get; set; } = 20;
        public bool SkipCount { get; set; } = true;
        public string SearchCriteria { get; set; }

        /// <summary>
        /// One "Filters" query parameter per filter, each the filter's JSON.
        /// </summary>
        [Query(CollectionFormat.Multi)]
        public IEnumerable<DataFilter> Filters { get; set; }

        public void AddDataFilters(IEnumerable<DataFilter> filters)
        {
            Filters = (Filters ?? Enumerable.Empty<DataFilter>()).Concat(filters ?? Enumerable.Empty<DataFilter>()).ToList();
        }
    }

    public class TypeFilterParameters : FilterRequestParameters
    {
        public string TypeId { get; set; }
        public bool IsReservated { get; set; }
        public string ReservatedFrom { get; set; }
        public string ReservatedTo { get; set; }

        /// <summary>
        /// Used as cache key: every value that changes the answer appears here.
        /// </summary>
        public override string ToString()
        {
            return string.Join("_", TypeId, Skip, Limit, SkipCount, SearchCriteria, OwnerId, IsLimited, IsReservated, ReservatedFrom, ReservatedTo,
                string.Join("|", Filters ?? Enumerable.Empty<DataFilter>()));
        }
    }

    /// <summary>
    /// Column is "Status" or a data property type id; Value an option value, a text or an OpenRange.
    /// </summary>
    public class DataFilter
    {
        private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings { Converters = { new StringEnumConverter() } };

        public string Column { get; set; }
        public object Value { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this, _settings);
    }

    public class TransactionsIndicatorRequest
    {
        public string TransactionTypeId { get; set; }
        public string ElementId { get; set; }
        public bool RestrictForUser { get; set; }

        public override string ToString() => $"{nameof(TransactionsIndicatorRequest)}_{TransactionTypeId}_{ElementId}_{RestrictForUser}";
    }
}
