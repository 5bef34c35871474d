/*
 * Builds the rows of the bottom drawer from transaction types. A collection's constructor fills
 * Actions once. Each action carries its transaction type plus an event type, a list view or the
 * element-list flag, and IsList tells list rows from operation rows. Count is the only property
 * that notifies bindings of changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.Models
{
    public class DrawerActionIcon
    {
        public string Icon { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>
    /// One row of the bottom drawer: an operation to report (EventType), a transaction list
    /// (ListView) or the element list of a transaction type (IsElementList).
    /// </summary>
    public class DrawerAction : INotifyPropertyChanged
    {
        private int _count;

        public string Name { get; set; }
        public DrawerActionIcon Icon { get; set; }
        public TransactionTypeModel TransactionType { get; set; }
        public TransactionEventTypeModel EventType { get; set; }
        public TransactionListModel ListView { get; set; }
        public bool IsElementList { get; set; }
        /// <summary>
        /// An action with only EventType set is an operation, not a list.
        /// </summary>
        public bool IsList => ListView != null || IsElementList;

        public int Count
        {
            get => _count;
            set
            {
                // Notifies on every set, even when the value is unchanged.
                _count = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public abstract class DrawerActionCollection
    {
        public string Name { get; protected set; }
        public IList<DrawerAction> Actions { get; } = new List<DrawerAction>();
        public bool IsEmpty => !Actions.Any();
        public bool HasOneChoice => Actions.Count == 1;

        /// <summary>
        /// Returns null when the collection has no actions. When HasOneChoice is true, it returns
        /// the only action.
        /// </summary>
        public DrawerAction GetAction() => Actions.FirstOrDefault();

        /// <summary>
        /// Every list row gets the same gray glyph and the list view's name.
        /// </summary>
        protected static DrawerAction CreateListAction(TransactionTypeModel transactionType, TransactionListModel listView) => new DrawerAction
        {
            Name = listView.Name,
            Icon = new DrawerActionIcon { Icon = "\uf279", Color = Color.Gray },
            TransactionType = transactionType,
            ListView = listView
        };
    }

    /// <summary>
    /// What can be done with one element under a transaction type: its primary operations and,
    /// when the type shows them, its transaction lists.
    /// </summary>
    public class ElementDrawerCollection : DrawerActionCollection
    {
        public ElementDrawerCollection(TransactionTypeModel transactionType, string title)
        {
            Name = title;
            // Primary event types come first, in their given order. A null list adds none.
            foreach (var eventType in transactionType.PrimaryEventTypes ?? Enumerable.Empty<TransactionEventTypeModel>())
            {
                Actions.Add(new DrawerAction
                {
                    Name = eventType.Name,
                    Icon = new DrawerActionIcon { Icon = eventType.Mode.GetIcon(false), Color = eventType.Mode.GetColor() },
                    TransactionType = transactionType,
                    EventType = eventType
                });
            }

            // List rows follow the operations only when the type enables them.
            // ListDrawerCollection adds them regardless of this flag.
            if (transactionType.ShowTransactionListViews)
            {
                foreach (var listView in transactionType.ListViews ?? Enumerable.Empty<TransactionListModel>())
                {
                    Actions.Add(CreateListAction(transactionType, listView));
                }
            }
        }
    }

    /// <summary>
    /// The lists of the main page: per transaction type its element list (when asked for) and its
    /// transaction lists.
    /// </summary>
    public class ListDrawerCollection : DrawerActionCollection
    {
        public ListDrawerCollection(IEnumerable<TransactionTypeModel> transactionTypes, bool includeObjectList)
        {
            Name = AppResources.Lists;
            // A null transactionTypes leaves Actions empty, so IsEmpty is true.
            foreach (var transactionType in transactionTypes ?? Enumerable.Empty<TransactionTypeModel>())
            {
                // Each type's element-list row comes directly before its list rows. Type A with
                // lists L1 and L2 and type B with none give A, L1, L2, B when includeObjectList is
                // true, or L1, L2 when it is false.
                if (includeObjectList)
                {
                    Actions.Add(new DrawerAction
                    {
                        Name = transactionType.Name,
                        Icon = new DrawerActionIcon { Icon = transactionType.Mode.GetIcon(), Color = Color.Gray },
                        TransactionType = transactionType,
                        IsElementList = true
                    });
                }

                foreach (var listView in transactionType.ListViews ?? Enumerable.Empty<TransactionListModel>())
                {
                    Actions.Add(CreateListAction(transactionType, listView));
                }
            }
        }
    }
}
