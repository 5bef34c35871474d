/*
 * Loads the element named by the "elementId" navigation value, or starts a new model that carries
 * the passed "elementTypeId" and "code". It then loads every element type and builds a dynamic
 * form for the chosen one through BuildForm. Choosing another type builds the form again, so the
 * form always follows ElementType. On submit the code and the form are validated together, and the
 * model is filled from the page and the form and saved with the form's files. Where the page goes
 * next depends on whether the element had an Id before it was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Controls.Components.Validations;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.ElementType;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Records;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Creates an element (with a looked-up code, or none) or edits the one with "elementId": its
    /// code, element type, privileges and the form of its type.
    /// </summary>
    public class ElementSavePageViewModel : BaseDataObjectCreateViewModel
    {
        #region --- Private members ---

        private readonly IAppServicesFacade _appServicesFacade;
        private readonly IElementTypeService _elementTypeService;

        /// <summary>
        /// The element being edited or created. It stays null until LoadData finishes, and
        /// BuildForm checks for that before building anything.
        /// </summary>
        private ElementModel _element;
        /// <summary>
        /// The type the current form was built for. BuildForm compares against it, so picking the
        /// type already shown keeps the values entered so far instead of building a new form.
        /// </summary>
        private ElementTypeModel _formType;
        private ValidatableObject _code;
        private IList<ElementTypeModel> _elementTypes;
        private ElementTypeModel _elementType;
        private IList<PrivilegeModel> _privileges;

        #endregion

        #region --- Public members ---

        public ValidatableObject Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public IList<ElementTypeModel> ElementTypes
        {
            get => _elementTypes;
            set => SetProperty(ref _elementTypes, value);
        }

        public ElementTypeModel ElementType
        {
            get => _elementType;
            set => SetProperty(ref _elementType, value);
        }

        public IList<PrivilegeModel> Privileges
        {
            get => _privileges;
            set => SetProperty(ref _privileges, value);
        }

        public DelegateCommand ElementTypeSelectedCommand => CreateCommand(BuildForm);

        public DelegateCommand SubmitCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteSubmitCommand(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public ElementSavePageViewModel(IAppServicesFacade appServicesFacade, IOperationService operationService, IElementService elementService, IRecordService recordService,
            Lazy<IMedia> mediaPickerPlugin, IElementTypeService elementTypeService, IPageDialogService pageDialogService)
            : base(appServicesFacade, operationService, elementService, recordService, mediaPickerPlugin, pageDialogService)
        {
            _appServicesFacade = appServicesFacade;
            _elementTypeService = elementTypeService;

            // Code has only a maximum length rule here, so an empty code passes validation and an
            // element may be saved without one.
            Code = new ValidatableObject();
            Code.ValidationRules.Add(new IsMaxLengthRule(Constants.Validation.MaxNameLength));
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // A missing "elementId" leaves this null, which marks a new element both for the title
            // below and in LoadData.
            parameters.TryGetValue("elementId", out string elementId);
            parameters.TryGetValue("elementTypeId", out string elementTypeId);
            if (parameters.TryGetValue("code", out string code))
            {
                Code.Value = code;
            }

            Title = elementId == null ? AppResources.Add : AppResources.Object;
            _ = RunSafe(LoadData(elementId, elementTypeId), LoadingType.PageBusy);
        }

        #endregion

        #region --- Private helpers ---

        private async Task LoadData(string elementId, string elementTypeId)
        {
            _element = elementId == null ? new ElementModel { ElementTypeId = elementTypeId } : await _elementService.GetByIdAsync(elementId, true);
            Title = _element.Title ?? Title;
            // A stored element's code replaces any "code" passed in navigation; a new model has no
            // code, so the passed one stays.
            Code.Value = _element.Code ?? Code.Value;
            // An element without privileges leaves Privileges null.
            Privileges = _element.Privileges?.ToList();

            ElementTypes = (await _elementTypeService.GetAllAsync()).ToList();
            // Falls back to the first type when the element's type id is null or matches none.
            // With no types at all ElementType is null, and BuildForm then builds nothing.
            ElementType = ElementTypes.FirstOrDefault(t => t.Id == _element.ElementTypeId) ?? ElementTypes.FirstOrDefault();
            BuildForm();
        }

        /// <summary>
        /// The form of the chosen type; the element's values fill it only on its own type.
        /// </summary>
        private void BuildForm()
        {
            if (ElementType == null || ElementType == _formType || _element == null)
            {
                return;
            }

            _formType = ElementType;
            // Example: an element of type A switched to type B gets an empty B form. Switching
            // back to A builds a new form from the element's stored values, which are only
            // replaced on submit, so entries made in the first A form are lost.
            SetMediator(new FormMediator(_appServicesFacade, ElementType.DataPropertyTypes, ElementType.Id == _element.ElementTypeId ? _element.DataProperties : null));
        }

        private async Task ExecuteSubmitCommand()
        {
            if (Form == null)
            {
                return;
            }

            // The form is validated outside the condition, so the code and every field report
            // their errors in one pass.
            var invalid = Form.Validate();
            if (Code.Validate().Errors.Any() | invalid.Any())
            {
                if (invalid.Any())
                {
                    // Only the first invalid field is scrolled to; a code error on its own
                    // publishes nothing.
                    EventAggregator.GetEvent<FormScrollEvent>().Publish(invalid.First());
                }

                return;
            }

            // Read before the model is filled and saved; it picks the navigation below.
            var isNew = _element.Id == null;
            _element.Code = Code.Value?.ToString();
            _element.ElementTypeId = ElementType.Id;
            _element.Privileges = Privileges;
            _element.DataProperties = await Form.GetValuesAsync();
            var saved = await _elementService.SaveAsync(_element, await Form.GetFilesAsync());

            // An edited element is shown again on the page it came from; a new one on a page of its own.
            if (isNew)
            {
                await NavigationService.NavigateAsync("../DataObjectDetailsPage", ("DataObject", saved));
            }
            else
            {
                await NavigationService.GoBackAsync(new NavigationParameters { { "DataObject", saved }, { "isReturning", true } });
            }
        }

        #endregion
    }
}
