using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Models.Base
{
    /// <summary>
    /// An object the server shows with its fields: the display values are computed by the server
    /// from the object's type and values.
    /// </summary>
    public class DataObjectBaseModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public DataObjectTypeModel DataObjectType { get; set; }
        public IEnumerable<FieldValue> DisplayFieldValues { get; set; } = Enumerable.Empty<FieldValue>();
        public IEnumerable<FieldGroup> GroupedFieldValues { get; set; } = Enumerable.Empty<FieldGroup>();
        public IEnumerable<FieldGroup> GroupedPresentableFieldValues { get; set; } = Enumerable.Empty<FieldGroup>();

        [JsonIgnore]
        public virtual bool IsElement => false;

        [JsonIgnore]
        public bool HasVisibleProperties => GroupedFieldValues?.Any(g => g.FieldValues?.Any() == true) == true;
    }
}
