/*
 * Builds the main page's buttons and routes each tap to page navigation, the external browser or
 * an inherited command. ReloadData loads the tenant and then its transaction types for an
 * authenticated user, then rebuilds the buttons through SetupControls, which reads the inherited
 * Tenant and TransactionTypes. Each button carries a Type string from NavigationConstants, and a
 * tap only acts when that string matches a case in ExecuteButtonTappedCommand.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elvaren.Mobile.ViewModels.Customer
{
	public class Ess2MainPageViewModel : BaseMainViewModel
	{
        internal static class NavigationConstants
        {
            public const string Login = "login";
            public const string Report = "report";
            public const string List = "list";
            public const string Finsit = "finsit";
            public const string About = "about";
            public const string News = "news";
        }

		#region Public Properties

		/// <summary>
		/// CreateCommand is called each time this property is read, and RunSafe wraps the tap
		/// handler.
		/// </summary>
		public DelegateCommand<MainButton> ButtonTappedCommand =>
			CreateCommand<MainButton>(async button => await RunSafe(ExecuteButtonTappedCommand(button)));

		#endregion

		#region Constructor

		public Ess2MainPageViewModel(
			IAppServicesFacade appServicesFacade,
			ITransactionService transactionService,
			ITenantService tenantService,
			ITransactionTypeService transactionTypeService,
			IPageDialogService pageDialogService)
			: base(appServicesFacade, transactionService, tenantService, transactionTypeService, pageDialogService)
		{
		}

		#endregion

		#region Public Methods

		public override void SetupControls()
		{
			// Clearing first lets repeated ReloadData calls rebuild the list without duplicating
			// buttons.
			MainButtons.Clear();

			if (ApplicationHelper.IsAuthenticated())
			{
				// An authenticated user with no transaction types gets only the three fixed
				// buttons below.
				if (TransactionTypes.HasAny())
				{
					foreach (var transactionType in TransactionTypes)
					{
						MainButtons.Add(new MainTransactionTypeButton(transactionType, MainButtonLayoutType.Grid)
						{
							Type = NavigationConstants.Report
						});
					}

					// The lists button appears if any transaction type has element list views or
					// the tenant flag is set, e.g. two types with empty lists and the flag false
					// give no button.
					if (TransactionTypes.Any(t => t.UnrestrictToElementListViews.Any()) || Tenant.HasElementListButton)
					{
						MainButtons.Add(new MainListsButton(Tenant, TransactionTypes, Tenant.HasElementListButton)
						{
							Type = NavigationConstants.List
						});
					}
				}
			}
			else
			{
				MainButtons.Add(new MainButton
				{
					Name = AppResources.Login,
					Type = NavigationConstants.Login
				});
			}

			// The fixed buttons close the list for signed-in and anonymous users alike.
			MainButtons.Add(new MainButton()
			{
				Name = "finsit",
				Type = NavigationConstants.Finsit
			});

			MainButtons.Add(new MainButton
			{
				Name = AppResources.News,
				Type = NavigationConstants.News
			});

			MainButtons.Add(new MainButton
			{
				Name = AppResources.About,
				Type = NavigationConstants.About
			});
		}

		public override async Task ReloadData(SiteModel site = null)
		{
			if (ApplicationHelper.IsAuthenticated())
			{
				// OnlyOnRanToCompletion skips LoadTransactionTypes when LoadTenant faults, leaving
				// the await to throw a cancellation rather than the original error; Unwrap waits
				// for LoadTransactionTypes to finish.
				await LoadTenant(site)
					.ContinueWith(async task =>
						await LoadTransactionTypes(), TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
			}

			// Runs without authentication too, so anonymous users get the login button.
			SetupControls();
		}

		#endregion

		#region Private Methods

		private async Task ExecuteButtonTappedCommand(MainButton button)
		{
			switch (button.Type)
			{
				case NavigationConstants.Finsit:
					await Xamarin.Essentials.Browser.OpenAsync("https://finsitapp.wolterskluwer.se/External#!/login");
					break;
				
				case NavigationConstants.News:
					await NavigationService.NavigateAsync("FeedListPage");
					break;

				case NavigationConstants.About:
					await NavigationService.NavigateAsync("Ess2AboutPage");
					break;
				
				case NavigationConstants.Report:
					// A Report type on a plain MainButton does nothing here.
					if (button is MainTransactionTypeButton transactionTypeButton)
					{
						NavigateToElementsCommand?.Execute(transactionTypeButton.TransactionType);
					}
					break;

				case NavigationConstants.List:
					if (button is MainListsButton listsButton)
					{
						OpenListDrawerCommand?.Execute(listsButton.DrawerActionCollection);
					}
					break;

				case NavigationConstants.Login:
					// The executeLogin parameter is passed to the login page as true.
					await NavigationService.NavigateAsync("LoginPage", ("executeLogin", true));
					break;
			}

			// Tracked after every tap, even an unmatched type, but skipped if the awaited
			// navigation throws.
			await AppCenterHelper.TrackEventAsync($"Button '{button.Name}' clicked.");
		}

		#endregion
	}
}
