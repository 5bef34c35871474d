/*
 * Base view model for filter pages. It collects a validated free-text search plus a list of
 * dynamic filters and writes both into the shared `_parameters`. It then publishes those
 * parameters through `FilterEvent` and navigates back. The clear command empties both inputs.
 * Helpers restore previously applied filter values into `DynamicFilters` and fill Yes/No-style
 * option lists on property type models.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Commands;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Validations;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elvaren.Mobile.ViewModels.Base
{
    public partial class BaseFilterPageViewModel : BaseViewModel
    {
        /// <summary>
        /// This is the request object that `ExecuteFilterCommand` fills and publishes. It is never
        /// created here, so a subclass must assign it before the filter command runs.
        /// </summary>
        protected TypeFilterParameters _parameters;
        private ValidatableObject _searchCriteria;
        private ObservableCollection<Filter> _dynamicFilters;
        private readonly JsonSerializer _serializer;

        public ValidatableObject SearchCriteria
        {
            get => _searchCriteria;
            set => SetProperty(ref _searchCriteria, value);
        }

        public ObservableCollection<Filter> DynamicFilters
        {
            get => _dynamicFilters;
            set => SetProperty(ref _dynamicFilters, value);
        }

        public DelegateCommand FilterCommand => CreateCommand(async () => await RunSafe(ExecuteFilterCommand()));

        public DelegateCommand ClearCommand => CreateCommand(ExecuteClearCommand);

        public BaseFilterPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            DynamicFilters = new ObservableCollection<Filter>();
            // Lets Xamarin.Forms bindings use the collection from non-UI threads. Every such
            // access is routed through `ObservableCollectionCallback`.
            BindingBase.EnableCollectionSynchronization(DynamicFilters, null, ObservableCollectionCallback);
            _serializer = new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() };

            SearchCriteria = new ValidatableObject();
            SearchCriteria.ValidationRules.Add(new IsMaxLengthRule(Constants.Validation.MaxNameLength));
        }

        /// <summary>
        /// Makes each binding access run while holding a lock on the collection itself. Reads and
        /// writes are treated the same, and `context` and `writeAccess` are not used.
        /// </summary>
        private void ObservableCollectionCallback(IEnumerable collection, object context, Action accessMethod, bool writeAccess)
        {
            lock (collection)
            {
                accessMethod?.Invoke();
            }
        }

        protected virtual async Task ExecuteFilterCommand()
        {
            // Any validation error, such as text longer than `MaxNameLength`, broadcasts an error
            // message and returns without publishing or navigating.
            if (SearchCriteria.Validate().Errors.Any())
            {
                EventAggregator.BroadcastMessage(AppResources.ErrorFormValidation, LogLevel.Error);
                return;
            }

            _parameters.SearchCriteria = SearchCriteria.Value?.ToString();
            // Only filters with a non-null `Value` become `DataFilter`s, keyed by their `Id` as
            // the column. The query is lazy, so `ResolveValue` runs when `AddDataFilters`
            // enumerates it.
            IEnumerable<DataFilter> filters = DynamicFilters.Where(f => f.Value != null).Select(f => new DataFilter { Column = f.Id, Value = ResolveValue(f.Value) });
            _parameters.AddDataFilters(filters);
            // Subscribers get the same `_parameters` instance that was just filled. Navigation
            // back happens only after publishing.
            EventAggregator.GetEvent<FilterEvent>().Publish(_parameters);
            await NavigationService.GoBackAsync();
        }

        protected virtual void ExecuteClearCommand()
        {
            SearchCriteria.Clear();
            // Removes the filter entries themselves, not just their values, so `DynamicFilters` is
            // empty afterwards.
            DynamicFilters.Clear();
        }

        protected object RestoreRangeValue(DataFilter dataFilter)
        {
            string value = dataFilter.Value.ToString();
            // The stored value is treated as JSON text and deserialized into an `OpenRange`.
            return value == null ? null : JsonConvert.DeserializeObject<OpenRange>(value);
        }

        protected void RestoreAppliedFilters(FilterRequestParameters filterParams)
        {
            // For each filter, the first `DataFilter` whose `Column` equals the filter's `Id`
            // supplies its value. Filters without a match keep whatever value they already hold.
            foreach (Filter filter in DynamicFilters)
            {
                DataFilter dataFilter = filterParams.Filters.FirstOrDefault(f => f.Column == filter.Id);
                if (dataFilter != null)
                {
                    filter.SetValueFromDataFilter(dataFilter);
                }
            }
        }

        protected static void SetSelectOptions(DataPropertyTypeModel dpt)
        {
            // Existing options are kept. Boolean properties get Yes/No and file-bearing ones get
            // Occurs/DoesNotOccur, mapped to true/false. Bool is checked first, so a property that
            // is both gets Yes/No.
            if (dpt.Options == null)
            {
                if (dpt.IsBool)
                {
                    dpt.Options = new[]
                    {
                        new ColorSelectOptionModel(AppResources.Yes, true),
                        new ColorSelectOptionModel(AppResources.No, false),
                    };
                }
                else if (dpt.HasFiles)
                {
                    dpt.Options = new[]
                    {
                        new ColorSelectOptionModel(AppResources.Occurs, true),
                        new ColorSelectOptionModel(AppResources.DoesNotOccur, false),
                    };
                }
            }
        }

        protected static void SetSelectOptions(DisplayPropertyTypeModel dpt)
        {
            // Unlike the overload above, `Toggle` fields always receive new Yes/No options,
            // replacing any that were set before.
            if (dpt.FieldType == DisplayFieldType.Toggle)
            {
                dpt.Options = new[]
                {
                    new ColorSelectOptionModel(AppResources.Yes, true),
                    new ColorSelectOptionModel(AppResources.No, false),
                };
            }
        }
    }
}
