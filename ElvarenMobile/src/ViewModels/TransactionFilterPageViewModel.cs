/*
 * Edits a transaction filter for TransactionListPage. Initialize receives the current filter, the
 * offered types and the active-page flag, then restores the chosen type, the status check boxes
 * and the type's field filters. ExecuteSelectedTypeChangedCommand rebuilds DynamicFilters from the
 * chosen type's display property types. ExecuteFilterCommand puts the type id and one Status
 * filter for each checked box into a new parameter object before the base command runs. Clearing
 * unchecks every status and resets the type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Filters a transaction list: the type (active page), the statuses (a type's list) and the
    /// type's display fields.
    /// </summary>
    public class TransactionFilterPageViewModel : BaseFilterPageViewModel
    {
        /// <summary>
        /// Null means no type is chosen, and then there are no field filters.
        /// </summary>
        private TransactionTypeModel _transactionType;
        private IList<TransactionTypeModel> _transactionTypes;
        private bool _isActiveTransactionsPage;
        /// <summary>
        /// Each box stands for one TransactionStatus. Checked boxes become Status filters, and with
        /// none checked no Status filter is sent.
        /// </summary>
        private bool _isStartedChecked;
        private bool _isCancelledChecked;
        private bool _isCompletedChecked;

        public TransactionTypeModel TransactionType
        {
            get => _transactionType;
            set => SetProperty(ref _transactionType, value);
        }

        public IList<TransactionTypeModel> TransactionTypes
        {
            get => _transactionTypes;
            set => SetProperty(ref _transactionTypes, value);
        }

        public bool IsActiveTransactionsPage
        {
            get => _isActiveTransactionsPage;
            set => SetProperty(ref _isActiveTransactionsPage, value);
        }

        public bool IsStartedChecked
        {
            get => _isStartedChecked;
            set => SetProperty(ref _isStartedChecked, value);
        }

        public bool IsCancelledChecked
        {
            get => _isCancelledChecked;
            set => SetProperty(ref _isCancelledChecked, value);
        }

        public bool IsCompletedChecked
        {
            get => _isCompletedChecked;
            set => SetProperty(ref _isCompletedChecked, value);
        }

        public DelegateCommand SelectedTypeChangedCommand => CreateCommand(ExecuteSelectedTypeChangedCommand);

        public TransactionFilterPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            parameters.TryGetValue("IsActiveTransactionsPage", out bool isActiveTransactionsPage);
            IsActiveTransactionsPage = isActiveTransactionsPage;
            // A missing or null list becomes empty, so the Count and FirstOrDefault calls below
            // need no null check.
            TransactionTypes = parameters.TryGetValue("TransactionTypes", out IList<TransactionTypeModel> transactionTypes) && transactionTypes != null
                ? transactionTypes
                : new List<TransactionTypeModel>();

            parameters.TryGetValue("Filter", out TypeFilterParameters filterParams);
            // With types [A, B] and a TypeId of B's, B is chosen. If the id matches no type, the
            // only type of a one-item list is chosen; with [A, B] and no match the result is null.
            TransactionType = TransactionTypes.FirstOrDefault(t => t.Id == filterParams?.TypeId) ?? (TransactionTypes.Count == 1 ? TransactionTypes[0] : null);
            // Runs before the early return, so the chosen type's fields exist even with no earlier
            // filter, and before the applied values are restored below.
            ExecuteSelectedTypeChangedCommand();
            if (filterParams == null)
            {
                return;
            }

            SearchCriteria.Value = filterParams.SearchCriteria;
            // Values are compared as strings with the enum names, so a filter holding
            // TransactionStatus.Started and one holding "Started" both check the Started box.
            var statuses = filterParams.Filters?.Where(f => f.Column == "Status").Select(f => f.Value?.ToString()).ToList() ?? new List<string>();
            IsStartedChecked = statuses.Contains(nameof(TransactionStatus.Started));
            IsCancelledChecked = statuses.Contains(nameof(TransactionStatus.Cancelled));
            IsCompletedChecked = statuses.Contains(nameof(TransactionStatus.Completed));
            // With null Filters the field filters stay empty as just rebuilt.
            if (filterParams.Filters != null)
            {
                RestoreAppliedFilters(filterParams);
            }
        }

        protected override Task ExecuteFilterCommand()
        {
            // A new object is built each time, so nothing from the incoming filter carries over
            // except what is set here and below.
            _parameters = new TypeFilterParameters
            {
                TypeId = TransactionType?.Id
            };

            var statuses = new[]
            {
                (IsStartedChecked, TransactionStatus.Started),
                (IsCancelledChecked, TransactionStatus.Cancelled),
                (IsCompletedChecked, TransactionStatus.Completed)
            };
            // With Started and Completed checked, two Status filters are added, holding those two
            // values; with none checked, an empty sequence is passed.
            _parameters.AddDataFilters(statuses.Where(s => s.Item1).Select(s => new DataFilter { Column = "Status", Value = s.Item2 }));

            // The base command runs last, so it sees the type id and the status filters already in
            // _parameters.
            return base.ExecuteFilterCommand();
        }

        protected override void ExecuteClearCommand()
        {
            base.ExecuteClearCommand();
            IsStartedChecked = IsCancelledChecked = IsCompletedChecked = false;
            // A sole type stays chosen, its fields emptied.
            TransactionType = TransactionTypes.Count == 1 ? TransactionTypes[0] : null;
            // Rebuilds the fields for the reset type; with no type left, they stay empty.
            ExecuteSelectedTypeChangedCommand();
        }

        private void ExecuteSelectedTypeChangedCommand()
        {
            // Cleared first, so switching the type drops the fields of the previous type.
            DynamicFilters.Clear();

            foreach (var displayPropertyType in TransactionType?.DisplayPropertyTypes ?? Enumerable.Empty<DisplayPropertyTypeModel>())
            {
                // Select options are set before the filter is built from the property type.
                SetSelectOptions(displayPropertyType);
                DynamicFilters.Add(new Filter(displayPropertyType));
            }
        }
    }
}
