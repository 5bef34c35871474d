using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Plugin.Media.Abstractions;
using Plugin.TextRecognition;
using Prism.Commands;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Code entry by typing or by a photo of the printed code: the photo's recognized text lines are offered as
    /// candidate codes, and the chosen one is looked up or fills the form field, as a typed code is.
    /// </summary>
    public class OcrPopupPageViewModel : BaseCodeEntryViewModel
    {
        #region --- Private members ---

        // -1 lets the frame size itself to the input options; the candidate list gets room of its own.
        private const double ResultsFrameHeight = 500;

        private readonly IMedia _media;

        private IList<string> _results;

        #endregion

        #region --- Public members ---

        public IList<string> Results
        {
            get => _results;
            set
            {
                if (SetProperty(ref _results, value))
                {
                    RaisePropertyChanged(nameof(FrameHeight));
                }
            }
        }

        public double FrameHeight => Results?.Any() == true ? ResultsFrameHeight : -1;

        public DelegateCommand ScanOcrCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteScanOcrCommand());
        });

        public DelegateCommand ItemSelectedCommand => CreateCommand(async () =>
        {
            if (!string.IsNullOrEmpty(Code))
            {
                await RunSafe(ExecuteItemSelectedCommand(Code, true), LoadingType.PageBusy);
            }
        });

        #endregion

        #region --- Constructor ---

        public OcrPopupPageViewModel(IAppServicesFacade appServicesFacade, IElementService elementService, IMedia media, IPageDialogService pageDialogService) : base(appServicesFacade, elementService, pageDialogService)
        {
            _media = media;
        }

        #endregion

        #region --- Private helpers ---

        private async Task ExecuteScanOcrCommand()
        {
            await _media.Initialize();

            using var photo = await _media.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                PhotoSize = PhotoSize.Medium
            });

            // No photo: the camera was closed without one.
            if (photo == null)
            {
                return;
            }

            Results = (await TextRecognizer.RecognizeLinesAsync(photo.Path)).Distinct().ToList();

            if (!Results.Any())
            {
                EventAggregator.BroadcastMessage(AppResources.NoResult, LogLevel.Warning);
            }
        }

        #endregion
    }
}
