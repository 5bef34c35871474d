/*
 * Backs the support page with three actions that contact the tenant: dialing its phone number,
 * composing an e-mail, and opening its policy page in a browser. The tenant arrives as the
 * "Tenant" navigation parameter in Initialize. Each command reads that tenant's fields, so the
 * commands depend on the parameter having been passed. Each command runs through RunSafe.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using Xamarin.Essentials;

using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    public class SupportPageViewModel : BaseViewModel
    {
        #region Fields
        private TenantModel _tenant;
        #endregion

        public TenantModel Tenant
        {
            get => _tenant;
            set => SetProperty(ref _tenant, value);
        }

        public DelegateCommand DialPhoneNoCommand
        {
            get => CreateCommand(async () => await RunSafe(ExecuteDialPhoneNumberCommand()));
        }

        public DelegateCommand SendEmailCommand
        {
            get => CreateCommand(async () => await RunSafe(ExecuteSendEmailCommand()));
        }

        public DelegateCommand LaunchBrowserCommand
        {
            get => CreateCommand(async () => await RunSafe(ExecuteLaunchBrowserCommand()));
        }

        public SupportPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
            Title = AppResources.Support;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue<TenantModel>("Tenant", out var tenant))
                Tenant = tenant;
        }

        private Task ExecuteDialPhoneNumberCommand()
        {
            try
            {
                // PhoneDialer.Open is synchronous, so a completed task is returned to match what
                // RunSafe expects.
                PhoneDialer.Open(Tenant.PhoneNo);
                return Task.CompletedTask;
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                throw fnsEx;
            }
        }

        private async Task ExecuteSendEmailCommand()
        {
            // The resource format strings fill the subject with the app name and the body with the
            // app name and version.
            await Email.ComposeAsync(new EmailMessage
            {
                Subject = string.Format(AppResources.SupportEmailSubject, AppInfo.Name),
                Body = string.Format(AppResources.SupportEmailBody, AppInfo.Name, AppInfo.VersionString),
                To = new List<string> { Tenant.Email }
            });

            // The event is tracked only after ComposeAsync finishes without throwing.
            await AppCenterHelper.TrackEventAsync("Support: send e-mail.", SettingsService);
        }

        /// <summary>
        /// Falls back to GlobalSettings.Instance.ContactGDPR when PolicyUrl is null, empty or not
        /// an absolute URI. For example, a relative value such as "policy/privacy" fails the check,
        /// so the fallback address is opened instead.
        /// </summary>
        private Task ExecuteLaunchBrowserCommand()
            => Launcher.OpenAsync(new Uri(Uri.IsWellFormedUriString(Tenant.PolicyUrl, UriKind.Absolute) ? Tenant.PolicyUrl : GlobalSettings.Instance.ContactGDPR));
    }
}
