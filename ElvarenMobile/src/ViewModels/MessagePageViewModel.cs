/*
 * Shows the "text" navigation value as a one-entry Messages sequence and goes back on close.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Shows a text in full (a field value too long for its row).
    /// </summary>
    public class MessagePageViewModel : BaseViewModel
    {
        #region --- Private members ---

        private IEnumerable<string> _messages;

        #endregion

        #region --- Public members ---

        public IEnumerable<string> Messages
        {
            get => _messages;
            set => SetProperty(ref _messages, value);
        }

        /// <summary>
        /// Closes by going back, without passing any result to the previous page.
        /// </summary>
        public DelegateCommand CloseCommand => CreateCommand(async () =>
        {
            await RunSafe(NavigationService.GoBackAsync());
        });

        #endregion

        #region --- Constructor ---

        public MessagePageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Any object is accepted and turned into text with ToString. A null value gives one
            // null entry, and without a "text" parameter Messages stays null.
            if (parameters.TryGetValue("text", out object text))
            {
                Messages = new[] { text?.ToString() };
            }
        }

        #endregion
    }
}
