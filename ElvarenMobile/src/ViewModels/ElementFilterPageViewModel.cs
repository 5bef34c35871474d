/*
 * Element filter page view model that adds an element-type choice and a reservation range to the
 * base page's search and dynamic filters. Initialize takes the available types and any previous
 * filter from navigation parameters, restores the form from them, and falls back to the first
 * type. Changing the type rebuilds the dynamic filters from that type's filtered property types.
 * Applying builds TypeFilterParameters before the base filter command runs, and clearing resets
 * the range and the reservation flag.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Validations;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elvaren.Mobile.ViewModels
{
    public class ElementFilterPageViewModel : BaseFilterPageViewModel
    {
        private ElementTypeModel _elementType;
        private IList<ElementTypeModel> _elementTypes;
        private ValidatableObject _reservationRange;
        private bool _isReservated;

        public ValidatableObject ReservationRange
        {
            get => _reservationRange;
            set => SetProperty(ref _reservationRange, value);
        }

        public ElementTypeModel ElementType
        {
            get => _elementType;
            set => SetProperty(ref _elementType, value);
        }

        public IList<ElementTypeModel> ElementTypes
        {
            get => _elementTypes;
            set => SetProperty(ref _elementTypes, value);
        }

        public bool IsReservated
        {

            get => _isReservated;
            set => SetProperty(ref _isReservated, value);
        }

        public DelegateCommand SelectedTypeChangedCommand
        {
            get => CreateCommand(ExecuteSelectedTypeChangedCommand);
        }

        public ElementFilterPageViewModel(IAppServicesFacade appServicesFacade
            , IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            ReservationRange = new ValidatableObject();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("ElementTypes", out IList<ElementTypeModel> elementTypes))
            {
                ElementTypes = elementTypes;
            }

            if (parameters.TryGetValue("Filter", out TypeFilterParameters filterParams))
            {
                // A null filter returns early, which also skips the default-type selection below.
                if (filterParams == null)
                {
                    return;
                }

                // ElementTypes is used here without a null check, so the ElementTypes parameter
                // must come with a Filter. If no type matches TypeId, ElementType becomes null and
                // is replaced by the default below.
                ElementType = ElementTypes.FirstOrDefault(et => et.Id == filterParams.TypeId);
                SearchCriteria.Value = filterParams.SearchCriteria;
                IsReservated = filterParams.IsReservated;
                // Both bounds are copied as given, even when one is null. ExecuteFilterCommand
                // only sends the range when both are set.
                ReservationRange.Value = new OpenRange { Min = filterParams.ReservatedFrom, Max = filterParams.ReservatedTo };
                if (filterParams.Filters != null)
                {
                    RestoreAppliedFilters(filterParams);
                }
            }

            // For example, with three types and no match for the saved TypeId, the first type is
            // selected.
            if (ElementType == null && ElementTypes.HasAny())
            {
                ElementType = ElementTypes.FirstOrDefault();
            }
        }

        protected override Task ExecuteFilterCommand()
        {
            // A new parameter object is built on every apply, so reservation values from an
            // earlier apply are dropped when the range is now incomplete.
            _parameters = new TypeFilterParameters
            {
                TypeId = ElementType?.Id
            };

            // IsReservated is only sent together with a complete range. If either bound is
            // missing, the flag keeps its default in the parameters, whatever the switch shows.
            if (ReservationRange.Value is OpenRange range && range.Min != null && range.Max != null)
            {
                _parameters.ReservatedTo = range.Max.ToString();
                _parameters.ReservatedFrom = range.Min.ToString();
                _parameters.IsReservated = IsReservated;
            }

            return base.ExecuteFilterCommand();
        }

        protected override void ExecuteClearCommand()
        {
            base.ExecuteClearCommand();
            ReservationRange.Clear();
            IsReservated = false;

            if (ElementType == null)
            {
                return;
            }

            // Copies Id, Name and DataPropertyTypes of the selected type. The copy is reassigned
            // only when exactly one type exists, so a single type stays selected after clearing,
            // while with several types the selection becomes null.
            var elementType = new ElementTypeModel
            {
                Id = ElementType.Id,
                Name = ElementType.Name,
                DataPropertyTypes = ElementType.DataPropertyTypes
            };

            ElementType = null;
            if (ElementTypes.Count == 1)
            {
                ElementType = elementType;
            }
        }

        private void ExecuteSelectedTypeChangedCommand()
        {
            // Clearing first means a null selection leaves no dynamic filters, and switching types
            // never mixes the filters of two types.
            DynamicFilters.Clear();

            if (ElementType == null)
            {
                return;
            }

            foreach (var dataPropertyType in ElementType.FilteredDataPropertyTypes)
            {
                // Select options are set on each property type before its Filter is created from
                // it.
                SetSelectOptions(dataPropertyType);
                DynamicFilters.Add(new Filter(dataPropertyType));
            }
        }
    }
}
