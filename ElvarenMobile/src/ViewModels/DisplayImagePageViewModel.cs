/*
 * Image display page view model that reads an IContentHolder from the content navigation parameter
 * during initialization. It exposes that holder's content as Source and its title as Name for
 * binding.
 */
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    public class DisplayImagePageViewModel : BaseViewModel
    {
        private string _name;
        private string _source;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public DisplayImagePageViewModel(IAppServicesFacade appServicesFacade
            , IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            if (parameters.TryGetValue("content", out IContentHolder content))
            {
                Source = content.GetContent();
                // A null title falls back to the localized image label. When no content parameter
                // is passed, both Source and Name stay null.
                Name = content.GetTitle() ?? AppResources.Image;
            }
        }
    }
}
