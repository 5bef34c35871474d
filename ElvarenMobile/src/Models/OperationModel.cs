using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Models.Base;

namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// A reported event of a transaction. Prepared, its DataObjectType holds the event type's fields;
    /// submitted, DataProperties holds the values given.
    /// </summary>
    public class OperationModel : DataObjectBaseModel
    {
        public string TransactionTypeId { get; set; }
        public string EventTypeId { get; set; }
        public string ElementId { get; set; }
        public string TransactionId { get; set; }
        public IEnumerable<DataPropertyModel> DataProperties { get; set; } = Enumerable.Empty<DataPropertyModel>();
    }

    /// <summary>
    /// What the result page shows after a submit.
    /// </summary>
    public class ResultModel
    {
        public string StatusAnim { get; set; }
        public string StatusMessage { get; set; }
        public string Description { get; set; }
    }
}
