using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Elvaren.Mobile.Models.Base;

namespace Elvaren.Mobile.Models
{
    public class ElementModel : DataObjectBaseModel
    {
        public string ElementTypeId { get; set; }
        public string Code { get; set; }
        public IEnumerable<PrivilegeModel> Privileges { get; set; } = Enumerable.Empty<PrivilegeModel>();

        /// <summary>
        /// The stored values, one per data property type (filled on the full element and sent on save).
        /// </summary>
        public IEnumerable<DataPropertyModel> DataProperties { get; set; } = Enumerable.Empty<DataPropertyModel>();

        [JsonIgnore]
        public override bool IsElement => true;
    }

    public class PrivilegeModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// One value of an object, the input of one form component.
    /// </summary>
    public class DataPropertyModel
    {
        public string DataPropertyTypeId { get; set; }
        public object Value { get; set; }

        [JsonIgnore]
        public DataPropertyTypeModel DataPropertyType { get; set; }
    }
}
