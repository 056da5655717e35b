/*
 * View model for the firmware update page. It shows the manikin's current firmware against the
 * newest available version and starts the upgrade through the FirmwareUpgrader. While the page is
 * shown it subscribes to the upgrader's events and turns state and progress into bindable
 * properties. On success or error it shows an alert and then returns to the root page.
 * UpdateStarted is read from the upgrader on each arrival, so returning to the page during an
 * update shows it as running.
 */
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using Zalrevel.BLE.DFU;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Pages;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace NeoNatalie.Live.FirmwareUpdate
{
    public class FirmwareUpdatePageViewModel : BasePageViewModel
    {
        private readonly FirmwareUpgrader _firmwareUpgrader;
        private readonly PageDialogService _pageDialogService;
        private readonly SessionManager _sessionManager;
        /// <summary>
        /// True from arrival on the page until the first progress event reports real transfer.
        /// </summary>
        private bool _stillInitializing;
        private bool _updateStarted;

        public override PageTimeoutType PageTimeoutType => PageTimeoutType.Never;

        public FirmwareUpdatePageViewModel(INavigationService navigationService,
            SessionManager sessionManager, 
            FirmwareUpgrader firmwareUpgrader,
            PageDialogService pageDialogService) : base(navigationService, sessionManager)
        {
            _sessionManager = sessionManager;
            _firmwareUpgrader = firmwareUpgrader;
            _pageDialogService = pageDialogService;
            // The format fills the first placeholder with the manikin's current firmware and the
            // second with the latest available version.
            var manikinVersion = sessionManager.CurrentManikin.Firmware;
            var latestZalrevelVersion = _firmwareUpgrader.LatestFirmware;
            VersionInfo = string.Format(AppResources.FirmwareUpdatePageVersionInfo, manikinVersion, latestZalrevelVersion);
            StartUpdateCommand = new AsyncCommand(StartUpdate);
        }

        private async Task StartUpdate()
        {
            // Set before the await so the page switches to its started state while the connection
            // and DFU start are still pending.
            UpdateStarted = true;
            await _firmwareUpgrader.InitiateFirmwareUpgrade(_sessionManager.CurrentManikin);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Reset on every arrival, so the page waits for a new progress event before leaving
            // the initializing state.
            StillInitializing = true;
            base.OnNavigatedTo(parameters);
            // These subscriptions are removed in OnNavigatedFrom; if the two are not kept paired,
            // handlers stay attached after the page is left.
            _firmwareUpgrader.DfuError += DfuError;
            _firmwareUpgrader.DfuSuccess += DfuSuccess;
            _firmwareUpgrader.DfuProgressUpdated += DfuProgressUpdated;
            _firmwareUpgrader.DfuStateChange += DfuStateChange;
            // Overrides the local flag with the upgrader's state, so an update already running
            // shows as started.
            UpdateStarted = _firmwareUpgrader.UpdateInProgress;
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Guards the unsubscribe in case the injected upgrader is null.
            if (_firmwareUpgrader != null)
            {
                _firmwareUpgrader.DfuError -= DfuError;
                _firmwareUpgrader.DfuSuccess -= DfuSuccess;
                _firmwareUpgrader.DfuProgressUpdated -= DfuProgressUpdated;
                _firmwareUpgrader.DfuStateChange -= DfuStateChange;
            }
        }

        public bool StillInitializing
        {
            get => _stillInitializing;
            private set => SetProperty(ref _stillInitializing, value);
        }

        private void DfuStateChange(object sender, string newState)
        {
            // RemainingText has a plain auto setter that raises no change event, so the
            // notification is raised by hand.
            RemainingText = newState;
            RaisePropertyChanged(nameof(RemainingText));
        }

        private void DfuProgressUpdated(object sender, DfuProgress progress)
        {
            StillInitializing = false;
            // ProgressPercent is cast to double before dividing, so a report of 45 becomes 0.45
            // for a 0 to 1 progress bar, not 0 from integer division.
            Progress = (double) progress.ProgressPercent / 100;
            RaisePropertyChanged(nameof(Progress));
        }

        private void DfuSuccess(object sender, System.EventArgs e)
        {
            // The event handler is synchronous, so the alert and navigation task is started
            // without awaiting it.
            ShowSuccessAndGoBackAsync().SafeFireAndForget();
        }

        private async Task ShowSuccessAndGoBackAsync()
        {
            await _pageDialogService.DisplayAlertAsync(
                AppResources.FirmwareUpdatePageSuccessTitle,
                AppResources.FirmwareUpdatePageSuccessInfo,
                AppResources.Ok);
            // Navigation back to the root runs only after the user dismisses the alert.
            Device.BeginInvokeOnMainThread(() =>
                NavigationService.GoBackToRootAsync().SafeFireAndForget());
        }

        /// <summary>
        /// Same flow as success, but the failure text carries the error string passed by the
        /// upgrader, such as "Cancelled" for an aborted update.
        /// </summary>
        private async void DfuError(object sender, string error)
        {
            await _pageDialogService.DisplayAlertAsync(AppResources.FirmwareUpdatePageFailTitle,
                string.Format(AppResources.FirmwareUpdatePageFailInfo, error),
                AppResources.Ok);
            Device.BeginInvokeOnMainThread(() =>
                NavigationService.GoBackToRootAsync().SafeFireAndForget());
        }

        public string Title => AppResources.FirmwareUpdatePageTitle;

        public string VersionInfo { get; }

        public AsyncCommand StartUpdateCommand { get; }

        public double Progress { get; private set; }

        public string RemainingText { get; private set; }

        public string FirmwareUpdatePageDfuModeExplanation =>
            AppResources.FirmwareUpdatePageDfuModeExplanation;

        /// <summary>
        /// Each step text gets a bullet prefix here, so the resource strings hold only the step
        /// text.
        /// </summary>
        public string FirmwareUpdatePageDfuModeStep1 =>
            "• " + AppResources.FirmwareUpdatePageDfuModeStep1;

        public string FirmwareUpdatePageDfuModeStep2 =>
            "• " + AppResources.FirmwareUpdatePageDfuModeStep2;

        public string FirmwareUpdatePageDfuModeStep3 =>
            "• " + AppResources.FirmwareUpdatePageDfuModeStep3;

        public string FirmwareUpdatePageDfuModeStart =>
            AppResources.FirmwareUpdatePageDfuModeStart;

        public bool UpdateStarted
        {
            get => _updateStarted;
            private set
            {
                // UpdateNotStarted is computed from this flag, so its change is raised every time
                // the setter runs to keep bindings to both in step.
                SetProperty(ref _updateStarted, value);
                RaisePropertyChanged(nameof(UpdateNotStarted));
            }
        }

        public bool UpdateNotStarted => !UpdateStarted;
    }
}
