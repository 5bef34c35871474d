/*
 * Turns a typed or scanned code into navigation. Initialize may receive a "component" parameter.
 * When one is present, a submitted code is written back into that component and the page goes
 * back. Otherwise the code is looked up through the element service, and either the element's
 * details page or a no-result page is opened. OnNavigatedFrom adds an "isInitialized" flag
 * whenever a component was supplied.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.Exceptions;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Records;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Elvaren.Mobile.Common.Constants;

namespace Elvaren.Mobile.ViewModels.Base
{
    public class BaseCodeEntryViewModel : BaseViewModel
    {
        #region --- Private members ---

        private string _code;

        private BaseComponent _component;

        protected readonly IElementService _elementService;

        #endregion

        #region --- Public members ---

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        /// <summary>
        /// Runs the entry through RunSafe with the page-busy loading type; ExecuteCodeEntryCommand
        /// drops null or empty codes before any lookup.
        /// </summary>
        public DelegateCommand<string> CodeEntryCommand => CreateCommand<string>(async (code) =>
        {
            await RunSafe(ExecuteCodeEntryCommand(code), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public BaseCodeEntryViewModel(IAppServicesFacade appServicesFacade, IElementService elementService, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            _elementService = elementService;
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Only a parameter of type BaseComponent is kept; without one _component stays null
            // and every code takes the lookup path.
            if (parameters.TryGetValue<BaseComponent>("component", out var component))
            {
                _component = component;
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The flag is added at most once, and only in component mode, so the navigation
            // parameters carry it only when this entry flow was opened for a component.
            if (!parameters.ContainsKey("isInitialized") && _component != null)
            {
                parameters.Add("isInitialized", true);
            }

            base.OnNavigatedFrom(parameters);
        }

        #endregion

        #region --- Private helpers ---

        /// <summary>
        /// Callers pass isScanResult true for scanner codes; the typed-entry command always leaves
        /// it false, so ScannerEvent is never published for typed codes.
        /// </summary>
        protected async Task ExecuteItemSelectedCommand(string code, bool isScanResult = false)
        {
            if (_component == null)
            {
                var element = await _elementService.GetByCodeAsync(code);

                if (element == null)
                {
                    // TriggerScan false and the unmatched code are passed on; for example, code
                    // "A12" with no element opens NoElementResultPage carrying "A12".
                    await NavigationService.NavigateAsync("NoElementResultPage", ("TriggerScan", false), ("code", code));
                }
                else
                {
                    if (isScanResult)
                    {
                        EventAggregator.GetEvent<ScannerEvent>().Publish(new ScanDetails(code));
                    }

                    await NavigationService.NavigateAsync("DataObjectDetailsPage", ("DataObject", element));
                }
            }
            else
            {
                // The lambda is queued, not awaited, so this method's task completes before the
                // component value is set and before GoBackAsync runs.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    _component.SetComponentValue(code);

                    await NavigationService.GoBackAsync();
                });
            }
        }

        private async Task ExecuteCodeEntryCommand(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return;
            }

            await ExecuteItemSelectedCommand(code);
        }

        #endregion
    }
}
