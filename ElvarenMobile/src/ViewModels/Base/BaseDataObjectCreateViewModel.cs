/*
 * Base view model for create forms. It keeps a form mediator, an error list and a submit label as
 * bindable properties, and exposes commands that fill form components from the file picker,
 * camera, photo library, scanners and popups. The file and image commands run through RunSafe with
 * a page-busy indicator, then write the chosen file's name and Base64 content into the
 * FileComponent they were given. Scanner and container commands navigate to other pages instead,
 * handing over the component under the "component" key so that page can fill it. IsInForm follows
 * navigation onto and away from the page.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Common.Data;
using Elvaren.Mobile.Controls.Components;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.Exceptions;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Records;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Elvaren.Mobile.Common.Constants;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;
using Plugin.Media;

namespace Elvaren.Mobile.ViewModels.Base
{
    /// <summary>
    /// Base for create forms: holds the form mediator and errors, and fills file, image and scanner
    /// fields from device pickers.
    /// </summary>
    public abstract class BaseDataObjectCreateViewModel : BaseDataObjectViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Nothing in this class assigns the submit label, so derived view models supply the button
        /// text.
        /// </summary>
        private string _submitLabel;

        private FormMediator _form;
        /// <summary>
        /// Starts as an empty list from the constructor, but ExecuteClearCommand later replaces it.
        /// </summary>
        private IList<string> _errors;

        protected readonly IElementService _elementService;
        protected readonly IRecordService _recordService;
        protected readonly IOperationService _operationService;
        protected readonly IPageDialogService _pageDialogService;

        /// <summary>
        /// Held as Lazy so the media plugin is resolved only when the first image pick reads
        /// MediaPicker.
        /// </summary>
        private readonly Lazy<IMedia> _mediaPickerPlugin;

        #endregion

        #region --- Public members ---

        public string SubmitLabel
        {
            get => _submitLabel;
            set => SetProperty(ref _submitLabel, value);
        }

        public FormMediator Form
        {
            get => _form;
            set => SetProperty(ref _form, value);
        }

        public IList<string> Errors
        {
            get => _errors;
            set => SetProperty(ref _errors, value);
        }

        /// <summary>
        /// Commands are expression-bodied, so every read of the property calls CreateCommand again.
        /// </summary>
        public DelegateCommand<DynamicContainerComponent> DisplayDynamicContainerCommand => CreateCommand<DynamicContainerComponent>(async (component) =>
        {
            await RunSafe(ExecuteDisplayDynamicContainerCommand(component), LoadingType.PageBusy);
        });

        /// <summary>
        /// Unlike the other commands, this one is not wrapped in RunSafe, so no busy indicator is
        /// shown while it runs.
        /// </summary>
        public DelegateCommand<ScannerComponent> ScanCodeCommand => CreateCommand<ScannerComponent>(ExecuteScanCodeCommand);

        public DelegateCommand<FileComponent> ImagePickerCommand => CreateCommand<FileComponent>(async (component) =>
        {
            await RunSafe(ExecuteImagePickerCommand(component), LoadingType.PageBusy);
        });

        public DelegateCommand<FileComponent> FilePickerCommand => CreateCommand<FileComponent>(async (component) =>
        {
            await RunSafe(ExecuteFilePickerCommand(component), LoadingType.PageBusy);
        });

        public DelegateCommand ClearCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteClearCommand(), LoadingType.PageBusy);
        });

        /// <summary>
        /// Since the Media Plugin initializes lazily, this property serves as a wrapper since the
        /// Media.Current must be accessed after CrossMedia has been initialized.
        /// </summary>
        private IMedia MediaPicker => _mediaPickerPlugin.Value;

        #endregion

        #region --- Constructor ---

        /// <summary>
        /// The dialog service goes to the base class and is also kept here for the alerts and the
        /// action sheet.
        /// </summary>
        public BaseDataObjectCreateViewModel(IAppServicesFacade appServicesFacade, IOperationService operationService, IElementService elementService, IRecordService recordService, Lazy<IMedia> mediaPickerPlugin, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            _operationService = operationService;
            _elementService = elementService;
            _recordService = recordService;
            _mediaPickerPlugin = mediaPickerPlugin;
            _pageDialogService = pageDialogService;

            Errors = new List<string>();
        }

        #endregion

        #region --- Overrides ---

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // IsInForm is true only while this page is the one shown.
            IsInForm = true;
        }

        /// <summary>
        /// Also runs when another page is pushed over this one, so IsInForm is false while a
        /// scanner or popup page is open.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            IsInForm = false;
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        #endregion

        #region --- Protected helpers ---

        /// <summary>
        /// Derived view models call this once they have built the mediator. It must not be null,
        /// because IsInitialized is set without a check.
        /// </summary>
        protected void SetMediator(FormMediator mediator)
        {
            Form = mediator;
            // Marks the form as initialised as soon as it is attached.
            Form.IsInitialized = true;
        }

        #endregion

        #region --- Private helpers ---

        /// <summary>
        /// DisplayAlertAsync with accept and cancel buttons returns true only for the Clear button,
        /// so nothing is cleared unless the user confirms.
        /// </summary>
        private async Task ExecuteClearCommand()
        {
            var confirm = await _pageDialogService.DisplayAlertAsync(
                AppResources.Warning,
                AppResources.ClearFieldsMessage,
                AppResources.Clear,
                AppResources.Cancel);

            if (!confirm)
            {
                return;
            }

            Form?.Clear();
            // Errors is set to null here, not to an empty list, so bindings must accept null.
            Errors = null;
        }

        private async Task ExecuteFilePickerCommand(FileComponent component)
        {
            // PickAsync returns null when the user cancels the picker, and the component is then
            // left unchanged.
            var file = await FilePicker.PickAsync();

            if (file == null)
            {
                return;
            }

            byte[] byteArray;

            // CopyTo is synchronous, so the whole read blocks the calling thread. The using blocks
            // dispose both streams before the component is touched.
            using (var stream = await file.OpenReadAsync())
            using (var memoryStream = new MemoryStream())
            {
                // The whole file is read into memory and Base64 encoded, about 4/3 of its size: a
                // 3 MB file becomes a 4 MB string.
                stream.CopyTo(memoryStream);
                byteArray = memoryStream.ToArray();
            }

            // Name and content are written only after the whole read has succeeded, so a failed
            // read keeps the component's previous values.
            component.FileName = file.FileName;
            component.FileBase64 = Convert.ToBase64String(byteArray);
        }

        private async Task ExecuteImagePickerCommand(FileComponent component)
        {
            // The sheet title is the field's property type name, falling back to the Image text.
            // There is no destruction button, and the returned string is the tapped button's text,
            // which the comparisons below match against the resource strings.
            var choice = await _pageDialogService.DisplayActionSheetAsync(component.DataProperty?.DataPropertyType?.Name ?? AppResources.Image, 
                AppResources.Cancel, 
                null, 
                AppResources.MediaTakePhoto, 
                AppResources.MediaPickPhoto);

            // choice is null if the sheet is dismissed without a button.
            if (choice == null || choice.Equals(AppResources.Cancel))
            {
                return;
            }

            // Initialize has to complete before IsCameraAvailable or IsPickPhotoSupported is read,
            // or those flags may not reflect the device.
            await MediaPicker.Initialize();

            MediaFile file = null;

            if (choice.Equals(AppResources.MediaTakePhoto))
            {
                if (MediaPicker.IsCameraAvailable)
                {
                    // Metadata, album saving and rotation are off; the size comes from the field's
                    // first tag.
                    file = await MediaPicker.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        AllowCropping = true,
                        SaveMetaData = false,
                        SaveToAlbum = false,
                        RotateImage = false,
                        PhotoSize = GetPhotoSize(component.Tags)
                    });
                }
                else
                {
                    await DisplayMediaNotSupportedDialog();
                }
            }
            else if (choice.Equals(AppResources.MediaPickPhoto))
            {
                if (MediaPicker.IsPickPhotoSupported)
                {
                    file = await MediaPicker.PickPhotoAsync(new PickMediaOptions
                    {
                        RotateImage = false,
                        PhotoSize = GetPhotoSize(component.Tags)
                    });
                }
                else
                {
                    await DisplayMediaNotSupportedDialog();
                }
            }

            // Reached with no file after a cancelled pick or an unsupported source.
            if (file == null)
            {
                return;
            }

            // The stored name is only the last segment of the media file's local path. For
            // example, a path ending in "IMG_1.jpg" stores "IMG_1.jpg".
            component.FileName = Path.GetFileName(file.Path);
            component.FileBase64 = await file.ToBase64String();
        }

        private async Task DisplayMediaNotSupportedDialog()
        {
            await _pageDialogService.DisplayAlertAsync(AppResources.Information, AppResources.ErrorMediaNotSupported, AppResources.Ok);
        }

        /// <summary>
        /// Tags must not be null, because FirstOrDefault is called on it directly. Tags of
        /// "PHOTO-LARGE" then "photo-small" give Large, since only the first is lowered and
        /// matched.
        /// </summary>
        private PhotoSize GetPhotoSize(IEnumerable<string> tags)
        {
            // Only the first tag counts, compared without case: "Photo-Small" gives Small, and any
            // other or no tag gives Medium.
            var tag = tags.FirstOrDefault()?.ToLowerInvariant();

            switch (tag)
            {
                case "photo-small":
                    return PhotoSize.Small;

                case "photo-large":
                    return PhotoSize.Large;

                default:
                    // Medium
                    return PhotoSize.Medium;
            }
        }

        private void ExecuteScanCodeCommand(ScannerComponent component)
        {
            // The navigation is posted to the main thread and not awaited, so the command returns
            // before the page opens. An exception inside the lambda does not come back to the
            // caller.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The scanner type is the only thing that decides which page opens.
                if (component.ScannerType == ScannerType.OCR)
                {
                    // OCR opens as a popup; other scanners open the scanner page modally, both
                    // carrying the component to fill.
                    await NavigationService.NavigateAsync("OcrPopupPage", ("component", component));
                }
                else
                {
                    // The last argument turns animation on for the modal scanner page.
                    await NavigationService.NavigateAsync("ScannerPage", new NavigationParameters
                    {
                        { "component", component }
                    }, useModalNavigation: true, true);
                }
            });
        }

        /// <summary>
        /// NavigateOnMainThreadAsync is awaited inside RunSafe, so the page stays busy until the
        /// popup navigation has finished.
        /// </summary>
        private async Task ExecuteDisplayDynamicContainerCommand(DynamicContainerComponent component)
        {
            await NavigationService.NavigateOnMainThreadAsync("FormPopupPage", ("component", component));
        }

        #endregion
    }
}
