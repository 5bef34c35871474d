/*
 * Runs the barcode scanner page and turns each scan into an action. A scan result is matched to an
 * element and opens its details page. If no element matches, the app goes to a no-result page. If
 * the page was opened for a scanner component, the scanned text is written into that component and
 * the app navigates back. OnNavigatedTo, OnNavigatedFrom and a ToggleScannerEvent subscription
 * switch the analyzing and scanning flags on and off. Destroy ends that subscription.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;

namespace Elvaren.Mobile.ViewModels
{
    public class ScannerPageViewModel : BaseScannerPageViewModel
    {
        private bool _isAnalyzing;
        private bool _isScanning;
        private MobileBarcodeScanningOptions _options;
        /// <summary>
        /// Matches scheme- or www-prefixed text followed by dot-separated alphanumeric parts. The
        /// dots are unescaped, so they match any character, including '/'. A text made of a scheme,
        /// a host and a path ending in /ABC123 therefore matches.
        /// </summary>
        private readonly string _legacyCodePattern = "^((http|https)://|((www|WWW).)){1}?([a-zA-Z0-9]+(.[a-zA-Z0-9]+)+(.[a-zA-Z0-9]+)*)$";
        private bool _isManualCodeEntryHidden;

        private readonly IElementService _elementService;
        private readonly ToggleScannerEvent _scannerEvent;
        private readonly SubscriptionToken _scannerEventToken;

        public bool IsManualCodeEntryHidden
        {
            get => _isManualCodeEntryHidden;
            set => SetProperty(ref _isManualCodeEntryHidden, value);
        }
        public bool IsAnalyzing
        {
            get => _isAnalyzing;
            set => SetProperty(ref _isAnalyzing, value);
        }

        public bool IsScanning
        {
            get => _isScanning;
            set => SetProperty(ref _isScanning, value);
        }

        public MobileBarcodeScanningOptions Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        /// <summary>
        /// A null Result becomes a ScannerResult with null text, which ExecuteScanResultCommand
        /// ignores.
        /// </summary>
        public DelegateCommand<Result> ScanResultCommand =>
            CreateCommand<Result>(async result =>
                await RunSafe(ExecuteScanResultCommand(new ScannerResult(result?.Text))));

        public DelegateCommand ShowTextEntryCommand =>
            CreateCommand(async () =>
                await RunSafe(ExecuteShowTextEntryCommand()));

        public ScannerPageViewModel(IAppServicesFacade appServicesFacade,
            IElementService elementService,
            IPageDialogService pageDialogService) :
            base(appServicesFacade, pageDialogService)
        {
            _elementService = elementService;
            _scannerEvent = EventAggregator.GetEvent<ToggleScannerEvent>();
            // Other code can pause or resume analysis through this event. The token is kept so
            // that Destroy can unsubscribe.
            _scannerEventToken = _scannerEvent.Subscribe(isAnalyzing => { IsAnalyzing = isAnalyzing; });
            Options = new MobileBarcodeScanningOptions
            {
                UseNativeScanning = true,
                TryHarder = true,
            };
            IsManualCodeEntryHidden = SettingsService.IsManualCodeEntryHidden();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // When a scanner component is passed, its AllowManualInput flag overrides the stored
            // setting from the constructor.
            if (parameters.TryGetValue("component", out ScannerComponent scannerComponent)) IsManualCodeEntryHidden = !scannerComponent.AllowManualInput;
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Both flags are raised on every arrival, so the scanner resumes after returning from
            // a result, detail or code entry page.
            IsAnalyzing = true;
            IsScanning = true;
        }


        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            if (IsAnalyzing) IsAnalyzing = false;

            if (IsScanning) IsScanning = false;
        }

        public override void Destroy()
        {
            base.Destroy();

            // Unsubscribing ends the event's hold on this view model's handler once the page is
            // destroyed.
            _scannerEvent.Unsubscribe(_scannerEventToken);
        }

        protected override async Task ExecuteScanResultCommand(ScannerResult result)
        {
            if (result == null || string.IsNullOrEmpty(result.Text)) return;

            // Cleared before any await, so analysis stays off during the lookup and navigation. It
            // comes back on through OnNavigatedTo or a ToggleScannerEvent.
            IsAnalyzing = false;

            if (_component == null)
            {
                string code = GetOrExtractCode(result.Text);
                ElementModel element = await _elementService.GetByCodeAsync(code);

                if (element == null)
                {
                    // The original scanned text is passed on, not the extracted code.
                    await NavigationService.NavigateOnMainThreadAsync(
                        "NoElementResultPage", 
                        ("TriggerScan", true), 
                        ("code", result.Text));
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The base handler receives the element id in place of the scanned text.
                        result.Text = element.Id;

                        await base.ExecuteScanResultCommand(result);

                        // The relative "../" path replaces the scanner page with the details page
                        // in the navigation stack.
                        await NavigationService.NavigateAsync("../DataObjectDetailsPage", ("DataObject", element));
                    });
                }
            }
            else
            {
                // With a component, no lookup happens: the raw scanned text becomes the component
                // value.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    _component.SetComponentValue(result.Text);
                    await this.NavigationService.GoBackAsync();
                });
            }

        }

        private async Task ExecuteShowTextEntryCommand()
        {
            IsAnalyzing = false;

            // The current component, which may be null, goes to the code entry page so manual
            // input can fill it the same way a scan does.
            await NavigationService.NavigateAsync("CodeEntryPage", new NavigationParameters
            {
                { "TriggerScan", true },
                { "component", _component }
            });
        }
        private string GetOrExtractCode(string text)
        {
            Regex legacyCodeRegex = new Regex(_legacyCodePattern);

            if (legacyCodeRegex.Match(text).Success)
            {
                // Keeps only the text after the last '/'. A matching text with no '/' gives -1 + 1
                // = 0, so the whole text is kept, only trimmed. A text that does not match is
                // returned unchanged, untrimmed.
                int startIndex = text.LastIndexOf('/') + 1;
                text = text.Substring(startIndex, text.Length - startIndex)?.Trim();
            }

            return text;
        }
    }
}
