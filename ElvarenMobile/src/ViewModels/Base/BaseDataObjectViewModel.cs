/*
 * Shows a data object received through navigation and lets the user act on its fields. Initialize
 * takes the "DataObject" parameter and titles the page after the object's type. The commands then
 * open a file field through a lazily created download helper, or open a URL field in the external
 * browser. They can also move to the edit page by the object's Id, or show an image holder on a
 * modal page. Each command runs inside RunSafe with the page-busy loading type.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Exceptions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Elvaren.Mobile.Common.Constants;

namespace Elvaren.Mobile.ViewModels.Base
{
    public class BaseDataObjectViewModel : BaseViewModel
    {
        #region --- Private members ---

        private DataObjectBaseModel _dataObject;

        /// <summary>
        /// Lazy, so the helper is only built the first time a file field is opened.
        /// </summary>
        private readonly Lazy<DownloadHelper> _downloadHelper;
        private readonly IPageDialogService _pageDialogService;

        #endregion

        #region --- Public members ---

        public DataObjectBaseModel DataObject
        {
            get => _dataObject;
            set => SetProperty(ref _dataObject, value);
        }

        public DelegateCommand<FieldValue> OpenFileCommand => CreateCommand<FieldValue>(async (value) =>
        {
            await RunSafe(ExecuteOpenFileCommand(value), LoadingType.PageBusy);
        });

        public DelegateCommand EditElementCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteEditElementCommand(), LoadingType.PageBusy);
        });
        public DelegateCommand<IContentHolder> DisplayImageCommand => CreateCommand<IContentHolder>(async (component) =>
        {
            await RunSafe(ExecuteDisplayImageCommand(component), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public BaseDataObjectViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            _downloadHelper = new Lazy<DownloadHelper>();
            _pageDialogService = pageDialogService;
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue<DataObjectBaseModel>("DataObject", out var element))
            {
                DataObject = element;
            }

            // Falls back to the generic object label when no data object arrived or when it has no
            // type.
            Title = DataObject?.DataObjectType?.Name ?? AppResources.Object;
        }

        #endregion

        private async Task ExecuteOpenFileCommand(FieldValue field)
        {
            // Non-string values, including null, end the command silently; field types other than
            // File and Url also do nothing.
            if (!(field.Value is string fieldValue))
            {
                return;
            }

            if (field.FieldType == UiPresentation.File)
            {
                var fileData = await _downloadHelper.Value.DownloadDataAsync(fieldValue);

                // A failed download or one without bytes throws, so the exception surfaces from
                // the task handed to RunSafe and nothing is written.
                if (fileData?.Data == null)
                {
                    throw new MalformedDataPropertyValueException();
                }

                // Path.GetFileName drops any directory part of the downloaded name, keeping the
                // file directly in the cache directory; File.WriteAllBytes overwrites an earlier
                // file of the same name.
                var targetPath = Path.Combine(FileSystem.CacheDirectory, Path.GetFileName(fileData.FileName ?? string.Empty));
                File.WriteAllBytes(targetPath, fileData.Data);

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    // This call won't return on iOS since the document interaction controller expects the
                    // view to not be 'busy'. As a workaround, execute the file opening call without
                    // awaiting it.
                    DocumentViewer.ShowDocumentFile(targetPath);
                }
                else
                {
                    await Launcher.OpenAsync(new OpenFileRequest
                    {
                        File = new ReadOnlyFile(targetPath)
                    });
                }
            }
            else if (field.FieldType == UiPresentation.Url)
            {
                // Only absolute URIs are opened; a value without a scheme, such as a bare host
                // name, fails this check and shows the no-value alert instead.
                if (Uri.IsWellFormedUriString(fieldValue, UriKind.Absolute))
                {
                    var uri = new Uri(fieldValue);
                    await Browser.OpenAsync(uri, BrowserLaunchMode.External);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.Information, AppResources.NoValue, AppResources.Ok);
                }
            }
        }

        private async Task ExecuteEditElementCommand()
        {
            await Task.Delay(10);
            // The current object's Id is sent as "elementId", so DataObject must already be set by
            // Initialize.
            await NavigationService.NavigateAsync("ElementSavePage", ("elementId", DataObject.Id));
        }

        private async Task ExecuteDisplayImageCommand(IContentHolder content)
        {

            // Null-free but blank or whitespace content ends the command with no message.
            if (String.IsNullOrWhiteSpace(content.GetContent()))
            {
                return;
            }
            // Restricted content is shown only to admin users; everyone else gets a not-authorized
            // alert and no navigation happens.
            if (content.IsRestricted() && !IsAdminUser)
            {
                await _pageDialogService.DisplayAlertAsync(AppResources.ErrorNotAuthorized, AppResources.ErrorViewEventMessage, AppResources.Ok);
                return;
            }
            // The holder itself is passed as "content", and the page opens modally with animation.
            await NavigationService.NavigateAsync("DisplayImagePage", new NavigationParameters
            {
                { "content", content }
            }, useModalNavigation: true, true);
        }
    }
}
