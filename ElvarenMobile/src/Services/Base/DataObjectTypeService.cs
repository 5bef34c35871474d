/*
 * Fills in the missing sub-property definitions of collection properties on element types by
 * fetching their record types. It works on a single element type, or on a list of them one after
 * another. Derived services get RequestManager's query helpers together with this mapping.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.RecordTypes;

namespace Elvaren.Mobile.Services.Base
{
    /// <summary>
    /// Services of object types: a Collection property holds records of another type, whose
    /// properties are filled in from the record type service.
    /// </summary>
    public class DataObjectTypeService<TApi> : RequestManager<TApi>
    {
        private readonly IRecordTypeService _recordTypeService;

        public DataObjectTypeService(IAppServicesFacade appServicesFacade, IApiService<TApi> apiService, IRecordTypeService recordTypeService) : base(appServicesFacade, apiService)
        {
            _recordTypeService = recordTypeService;
        }

        protected async Task MapRecords(ElementTypeModel elementType)
        {
            foreach (var dataPropertyType in elementType.DataPropertyTypes ?? Enumerable.Empty<DataPropertyTypeModel>())
            {
                // Only collections that name a record type and have no sub-properties yet are
                // fetched, so properties already filled with at least one entry are not fetched
                // again.
                if (dataPropertyType.FieldType == UiPresentation.Collection && dataPropertyType.RecordTypeId != null && !dataPropertyType.DataPropertyTypes.Any())
                {
                    var recordType = await _recordTypeService.GetByIdAsync(dataPropertyType.RecordTypeId).ConfigureAwait(false);
                    // An unknown record type (null) leaves an empty sequence rather than null,
                    // which keeps the Any() check above usable on a later call.
                    dataPropertyType.DataPropertyTypes = recordType?.DataPropertyTypes ?? Enumerable.Empty<DataPropertyTypeModel>();
                }
            }
        }

        protected async Task MapRecords(IEnumerable<ElementTypeModel> elementTypes)
        {
            foreach (var elementType in elementTypes)
            {
                await MapRecords(elementType).ConfigureAwait(false);
            }
        }
    }
}
