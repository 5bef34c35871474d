/*
 * Plain data holders for transactions. They cover a transaction with its status, events and field
 * values, and the transaction type that lists which event types start or advance it and which list
 * views show it. They also cover the event types and lists themselves. Collection properties start
 * as empty sequences, so an object built without them can still be enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elvaren.Mobile.Common;

namespace Elvaren.Mobile.Models
{
    /// <summary>
    /// TransactionType has no initial value, so it stays null unless it is set, while the sequences
    /// start empty.
    /// </summary>
    public class TransactionModel
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string ElementId { get; set; }
        public string ElementTitle { get; set; }
        public string TransactionTypeId { get; set; }
        public string OwnerId { get; set; }
        public bool UseTransactionTypeTitle { get; set; }
        public TransactionStatus Status { get; set; }
        public bool IsLocked { get; set; }
        public TransactionTypeModel TransactionType { get; set; }
        public IEnumerable<TransactionEventModel> Events { get; set; } = Enumerable.Empty<TransactionEventModel>();
        public IEnumerable<FieldValue> DisplayFieldValues { get; set; } = Enumerable.Empty<FieldValue>();
        public IEnumerable<FieldGroup> GroupedFieldValues { get; set; } = Enumerable.Empty<FieldGroup>();
    }

    /// <summary>
    /// One reported operation of a transaction.
    /// </summary>
    public class TransactionEventModel
    {
        public string OperationId { get; set; }
        public OperationMode OperationMode { get; set; }
        public string Title { get; set; }
        public DateTime ExecutedAt { get; set; }
    }

    /// <summary>
    /// Extends DataObjectTypeModel, so a transaction type carries the base type's members as well
    /// as these.
    /// </summary>
    public class TransactionTypeModel : DataObjectTypeModel
    {
        public string Description { get; set; }
        public TransactionMode Mode { get; set; }
        /// <summary>
        /// Primary, secondary and start event types are three separate lists, each empty by
        /// default.
        /// </summary>
        public IEnumerable<TransactionEventTypeModel> PrimaryEventTypes { get; set; } = Enumerable.Empty<TransactionEventTypeModel>();
        public IEnumerable<TransactionEventTypeModel> SecondaryEventTypes { get; set; } = Enumerable.Empty<TransactionEventTypeModel>();
        public IEnumerable<TransactionEventTypeModel> StartEventTypes { get; set; } = Enumerable.Empty<TransactionEventTypeModel>();
        public IEnumerable<string> RestrictToElementListViews { get; set; } = Enumerable.Empty<string>();
        public IEnumerable<string> UnrestrictToElementListViews { get; set; } = Enumerable.Empty<string>();
        public IEnumerable<TransactionListModel> ListViews { get; set; } = Enumerable.Empty<TransactionListModel>();
        public IEnumerable<DisplayPropertyTypeModel> DisplayPropertyTypes { get; set; } = Enumerable.Empty<DisplayPropertyTypeModel>();
        public bool ShowTransactionListViews { get; set; }
        public bool SupportsSimultaneousTransactions { get; set; }
        public bool SupportsCancelOperations { get; set; }
        public bool SupportsCompleteOperations { get; set; }
        public bool IsFilterable { get; set; }
    }

    /// <summary>
    /// An event type that can be reported for a transaction; OperationService sends its Id as the
    /// event type id when it prepares an operation.
    /// </summary>
    public class TransactionEventTypeModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public OperationMode Mode { get; set; }
    }

    /// <summary>
    /// A named list of the transactions of one type, optionally of one status.
    /// </summary>
    public class TransactionListModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string TransactionTypeId { get; set; }
        /// <summary>
        /// Null means that no status was set for the list.
        /// </summary>
        public TransactionStatus? Status { get; set; }
    }
}
