/*
 * Main-page variant whose single button opens OcrPopupPage. On navigation it only loads the
 * tenant, passing null, and does not call the base OnNavigatedTo. Data reloading and control setup
 * are overridden to do nothing.
 */
using Prism.Commands;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Common.DynamicRequest;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.Services.Transaction;
using System;
using System.Threading.Tasks;
using Prism.Navigation;
using Elvaren.Mobile.Models;
using Prism.Events;
using Prism.Services;
using Prism.Collections;
using Elvaren.Mobile.Resources;

namespace Elvaren.Mobile.ViewModels.Customer
{
    public class BrameMexMainPageViewModel : BaseMainViewModel
    {
        #region --- Public members ---

        public DelegateCommand ButtonTappedCommand => CreateCommand(async () =>
        {
            // The navigation runs inside RunSafe with the page-busy loading type.
            await RunSafe(NavigationService.NavigateAsync("OcrPopupPage"), LoadingType.PageBusy);
        });


        #endregion

        #region --- Constructor ---

        public BrameMexMainPageViewModel(IAppServicesFacade appServicesFacade, ITransactionService transactionService, ITenantService tenantService, ITransactionTypeService transactionTypeService, IPageDialogService pageDialogService) : base(appServicesFacade, transactionService, tenantService, transactionTypeService, pageDialogService)
        {
        }

        #endregion

        #region --- Overrides ---

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            await LoadTenant(null);
        }

        /// <summary>
        /// Returns a completed task without reading site, so any reload request is ignored.
        /// </summary>
        public override Task ReloadData(SiteModel site = null)
        {
            return Task.CompletedTask;
        }

        public override void SetupControls()
        {
        }

        #endregion
    }
}
