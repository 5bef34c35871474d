using System.IO;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.ViewModels.Base
{
    public partial class BaseFilterPageViewModel
    {
        /// <summary>
        /// The value a filter field sends: an option's value, a range as its JSON, else the value
        /// itself.
        /// </summary>
        protected object ResolveValue(object filterValue)
        {
            switch (filterValue)
            {
                case ColorSelectOptionModel option:
                    return option.Value;
                case OpenRange range:
                    using (var writer = new StringWriter())
                    {
                        _serializer.Serialize(writer, range);
                        return writer.ToString();
                    }
                default:
                    return filterValue;
            }
        }
    }
}
