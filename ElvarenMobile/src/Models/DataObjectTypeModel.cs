/*
 * Describes object types and their property types as the server sends them, including nested
 * children for Groups and Collections and the options of select fields. Derived flags on the
 * property type classify its UiPresentation, so callers need not compare field types themselves.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Elvaren.Mobile.Common;

namespace Elvaren.Mobile.Models
{
    public class DataObjectTypeModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string SubmitLabel { get; set; }
        public IEnumerable<DataPropertyTypeModel> DataPropertyTypes { get; set; } = Enumerable.Empty<DataPropertyTypeModel>();
    }

    public class ElementTypeModel : DataObjectTypeModel
    {
        public bool IsReservationsEnabled { get; set; }

        /// <summary>
        /// Only top-level property types are checked, so filterable children inside a Group are not
        /// returned. The query runs again on each read, and a null list gives an empty result.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<DataPropertyTypeModel> FilteredDataPropertyTypes => DataPropertyTypes?.Where(d => d.IsFilterable) ?? Enumerable.Empty<DataPropertyTypeModel>();
    }

    public class ElementTypeFullModel : ElementTypeModel
    {
    }

    public class DataPropertyTypeModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public UiPresentation FieldType { get; set; }
        public bool Required { get; set; }
        public bool IsFilterable { get; set; }
        public IEnumerable<string> Tags { get; set; } = Enumerable.Empty<string>();
        /// <summary>
        /// Unlike Tags, this has no default, so it is null when the server sends no options.
        /// </summary>
        public IEnumerable<ColorSelectOptionModel> Options { get; set; }

        /// <summary>
        /// The type of the records of a Collection.
        /// </summary>
        public string RecordTypeId { get; set; }

        /// <summary>
        /// The children of a Group (the record properties of a Collection).
        /// </summary>
        public IEnumerable<DataPropertyTypeModel> DataPropertyTypes { get; set; } = Enumerable.Empty<DataPropertyTypeModel>();

        [JsonIgnore]
        public bool IsBool => FieldType == UiPresentation.Checkbox || FieldType == UiPresentation.Switch;

        [JsonIgnore]
        public bool HasFiles => FieldType == UiPresentation.File || FieldType == UiPresentation.Image || FieldType == UiPresentation.Signature;
    }

    public class DisplayPropertyTypeModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DisplayFieldType FieldType { get; set; }
        public IEnumerable<ColorSelectOptionModel> Options { get; set; }
    }

    public class ColorSelectOptionModel
    {
        /// <summary>
        /// With no parameterless constructor, Json.NET builds instances through this constructor,
        /// matching the JSON name and value to its parameters. Color is set afterwards as a
        /// property.
        /// </summary>
        public ColorSelectOptionModel(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public object Value { get; set; }

        /// <summary>
        /// Hex colour ("#RRGGBB") or null.
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Controls that display the object through ToString show its Name.
        /// </summary>
        public override string ToString() => Name;
    }
}
