using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Prism.Mvvm;
using Elvaren.Mobile.Common;

namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// One field of a filter page: a data (or display) property type and the value chosen for it
    /// (shown again when an applied filter is restored).
    /// </summary>
    public class Filter : BindableBase
    {
        private object _value;

        public Filter(DataPropertyTypeModel dataPropertyType)
        {
            DataPropertyType = dataPropertyType;
            Id = dataPropertyType.Id;
            Name = dataPropertyType.Name;
            Options = dataPropertyType.Options;
        }

        public Filter(DisplayPropertyTypeModel displayPropertyType)
        {
            DisplayPropertyType = displayPropertyType;
            Id = displayPropertyType.Id;
            Name = displayPropertyType.Name;
            Options = displayPropertyType.Options;
        }

        public string Id { get; }
        public string Name { get; }
        public object Value
        {
            get => _value;
            set => SetProperty(ref _value, value);
        }
        public DataPropertyTypeModel DataPropertyType { get; }
        public DisplayPropertyTypeModel DisplayPropertyType { get; }
        public IEnumerable<ColorSelectOptionModel> Options { get; }

        private bool IsRange => DataPropertyType != null
            ? DataPropertyType.FieldType is UiPresentation.Date or UiPresentation.Time or UiPresentation.Integer or UiPresentation.Decimal
            : DisplayPropertyType.FieldType is DisplayFieldType.Number or DisplayFieldType.Date or DisplayFieldType.Time;

        /// <summary>
        /// Shows an applied filter again: a range from its JSON, an option by its value, else the value.
        /// </summary>
        public void SetValueFromDataFilter(DataFilter dataFilter)
        {
            if (dataFilter.Value == null)
            {
                Value = null;
            }
            else if (IsRange)
            {
                Value = JsonConvert.DeserializeObject<OpenRange>(dataFilter.Value.ToString());
            }
            else if (Options != null)
            {
                Value = Options.FirstOrDefault(o => string.Equals(o.Value?.ToString(), dataFilter.Value.ToString(), System.StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                Value = dataFilter.Value;
            }
        }
    }
}
