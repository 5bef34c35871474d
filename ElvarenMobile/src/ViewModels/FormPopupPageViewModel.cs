/*
 * Shows the form of a group component passed as "component" and closes, on submit, only once that
 * component validates without errors. The popup's Form is set to the component's Form, and nothing
 * is saved here.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Records;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The fields of a group, filled in a popup; they stay in the group's own form, which the
    /// submit checks before closing.
    /// </summary>
    public class FormPopupPageViewModel : BaseDataObjectCreateViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Kept from Initialize because submit validates the component itself rather than the
        /// page's form.
        /// </summary>
        private DynamicContainerComponent _component;

        #endregion

        #region --- Public members ---

        public DelegateCommand SubmitCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteSubmitCommand(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public FormPopupPageViewModel(IAppServicesFacade appServicesFacade, IOperationService operationService, IElementService elementService, IRecordService recordService,
            Lazy<IMedia> mediaPickerPlugin, IPageDialogService pageDialogService)
            : base(appServicesFacade, operationService, elementService, recordService, mediaPickerPlugin, pageDialogService)
        {
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // With no component, Form and Title stay unset and SubmitCommand does nothing.
            if (parameters.TryGetValue("component", out _component) && _component != null)
            {
                Form = _component.Form;
                Title = _component.LabelText;
            }
        }

        #endregion

        #region --- Private helpers ---

        private async Task ExecuteSubmitCommand()
        {
            // While the component has errors the popup stays open; without a component, submit
            // never closes it.
            if (_component == null || _component.Validate().Errors.Any())
            {
                return;
            }

            await NavigationService.GoBackAsync();
        }

        #endregion
    }
}
