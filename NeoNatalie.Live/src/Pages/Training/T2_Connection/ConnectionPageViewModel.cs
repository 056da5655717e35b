/*
 * Runs the manikin connection step. On arrival it clears earlier state, subscribes to BLE
 * discovery and starts scanning, and goes back to the root page if scanning cannot start. The
 * first sighting starts a 2.5 second wait while further sightings are collected, and then the
 * device with the strongest signal is connected. Success may ask about a firmware update and then
 * navigates on; failure shows an alert and restarts the scan. _seenDevices,
 * _firstBabyHasBeenSpotted and IsConnecting gate these steps, and StopConnecting unsubscribes,
 * stops scanning and cancels a pending wait when the page is left or the user continues without a
 * manikin.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using JetBrains.Annotations;
using Zalrevel.BLE;
using NeoNatalie.Live.FirmwareUpdate;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Manikin;
using NeoNatalie.Live.Pages.Training.T3_SelectPreBrief;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Enums;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T2_Connection {
    [UsedImplicitly]
    public class ConnectionPageViewModel : BaseTrainingPageViewModel {
        private readonly SessionManager                               _sessionManager;
        /// <summary>
        /// Candidates collected since the last reset. They are read after the wait to pick the
        /// strongest signal, and cleared on arrival and on retry.
        /// </summary>
        private readonly ConcurrentBag<DiscoveredManikinViewModel>    _seenDevices = new ConcurrentBag<DiscoveredManikinViewModel>();

        private readonly Discoverer        _discoverer;
        private readonly PageDialogService _pageDialogService;
        private readonly FirmwareUpgrader  _firmwareUpgrader;

        /// <summary>
        /// True once a delayed connect has started for the current candidate set, so later
        /// sightings are only added to _seenDevices and start no second wait.
        /// </summary>
        private bool _firstBabyHasBeenSpotted;
        private bool _isConnecting;
        /// <summary>
        /// Replaced on each first sighting. StopConnecting cancels it, so a wait still pending when
        /// the page is left ends without connecting.
        /// </summary>
        private CancellationTokenSource _waitBeforeConnecting;

        public ImageSource ManikinImageSource { get; }
        public string      NoManikinText      => AppResources.ConnectionPageNoManikin;
        public string      Title              => AppResources.ConnectionTitle;

        public bool IsConnecting {
            get => _isConnecting;
            set => this.SetProperty(ref _isConnecting, value);
        }

        public bool               CanContinueWithoutManikin     { get; }
        
        public AsyncCommand ContinueWithoutManikinCommand { get; }
        
        public string       HintPart1 => AppResources.ConnectionPageHintMessagePart1;
        public string       HintPart2 => AppResources.ConnectionPageHintMessagePart2;
        public string       HintPart3 => AppResources.ConnectionPageHintMessagePart3;

        public ConnectionPageViewModel(
            INavigationService navigationService,
            SessionManager     sessionManager,
            LearnerService     learnerService,
            Discoverer         discoverer,
            FirmwareUpgrader   firmwareUpgrader,
            PageDialogService  pageDialogService,
            TimeOutService     timeOutService
        ) : base(
            navigationService,
            sessionManager,
            timeOutService,
            learnerService
        ) {
            _sessionManager     = sessionManager;
            _discoverer         = discoverer;
            _firmwareUpgrader   = firmwareUpgrader;
            _pageDialogService  = pageDialogService;

            ContinueWithoutManikinCommand = new AsyncCommand(ContinueWithoutManikin);
            ManikinImageSource            = ImageSource.FromResource(typeof(ConnectionPageViewModel).Namespace + ".Manikin.png");
            // The manikin-less path is offered only for scenario sessions.
            CanContinueWithoutManikin     = _sessionManager.IsScenarioSession;
        }

        public override void OnNavigatedTo(INavigationParameters parameters) {
            base.OnNavigatedTo(parameters);
            // Reset so that a return visit collects candidates from scratch and a new first
            // sighting can start the delayed connect.
            _seenDevices.Clear();
            
            _firstBabyHasBeenSpotted = false;

            _sessionManager.ClearSelectedManikin();

            // Matched by the unsubscribe in StopConnecting on leaving, so repeated visits do not
            // stack handlers.
            _discoverer.DeviceDiscovered += DiscovererOnDeviceDiscovered;
            CheckPermissionsAndStartScanning().SafeFireAndForget();
        }

        private async Task CheckPermissionsAndStartScanning() {
            if (!await _discoverer.CheckPermissionsAndStartScanning())
            {
                await _pageDialogService.DisplayAlertAsync(
                    AppResources.FailedToStartBLEScanTitle,
                    AppResources.FailedToStartBLEScanMessage,
                    AppResources.Ok);

                await NavigationService.GoBackToRootAsync();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters) {
            base.OnNavigatedFrom(parameters);
            StopConnecting();
        }

        public override void OnBackNavigation(INavigationParameters parameters) {
            // For scenario sessions, going back starts a new session of type ScenarioWithManikin.
            // Other session types are left as they are.
            if (_sessionManager.IsScenarioSession) {
                _sessionManager.CreateNewSession(TrainingType.ScenarioWithManikin);
            }
        }

        private void DiscovererOnDeviceDiscovered(object sender, DiscoveredManikinViewModel manikin) {
            // Sightings are dropped while a connect is running or the page is hidden, so no new
            // connect starts from here in those states.
            if (IsConnecting || !PageIsVisible) return;

            _seenDevices.Add(manikin);

            // Only the first sighting since the last reset starts the wait. For example, three
            // manikins seen within 2.5 s all land in the bag, but only one wait runs.
            if (!_firstBabyHasBeenSpotted) {
                _firstBabyHasBeenSpotted = true;
                _waitBeforeConnecting = new CancellationTokenSource();
                WaitABitAndThenConnect(_waitBeforeConnecting.Token).SafeFireAndForget();
            }
        }
        
        private async Task WaitABitAndThenConnect(CancellationToken stopped) {
            await Task.Delay(2500);
            // Leaving the page or continuing without a manikin meanwhile cancels this connect.
            if (stopped.IsCancellationRequested) return;

            // Picks the candidate with the highest Rssi. For example, values -70, -55 and -80
            // select the -55 device.
            var deviceToConnectTo = _seenDevices.OrderByDescending(d => d.Rssi).FirstOrDefault()!;

            Log.Debug($"Selected {deviceToConnectTo.Id}(Rssi: {deviceToConnectTo.Rssi}) from these Rssis: {string.Join(',', _seenDevices.Select(m => m.Rssi.ToString()))}");
            await ConnectToManikinAndMoveOn(deviceToConnectTo.Device);
        }

        /// <summary>
        /// IsConnecting is cleared in finally so that a failed or thrown attempt lets new sightings
        /// through again; both tell the user and scan again.
        /// </summary>
        private async Task ConnectToManikinAndMoveOn(IDevice device) {
            // Set before connecting so the discovery handler ignores sightings during the attempt.
            IsConnecting = true;

            try {
                var hasConnected = await _sessionManager.SetDeviceAndConnect(device);
                if (hasConnected) {
                    await OnConnected().ConfigureAwait(false);
                    return;
                }
                // A failed connect (no exception) restarts scanning with a fresh candidate set, so
                // the next sighting starts another automatic connect.
                await RetryConnecting().ConfigureAwait(false);
            }
            catch (Exception e) {
                Log.Error("connect_failed", e, "CF01");
                await RetryConnecting().ConfigureAwait(false);
            }
            finally {
                IsConnecting = false;
            }
        }

        private async Task OnConnected() {
            var doFirmwareUpdate = false;
            // Upgradability is checked on the manikin just connected. The question is skipped if
            // the user has already left the page.
            if (_firmwareUpgrader.IsUpgradable(_sessionManager.CurrentManikin!)) {
                if (!PageIsVisible) {
                    return;
                }
                doFirmwareUpdate = await _pageDialogService.DisplayAlertAsync(
                    AppResources.FirmwareUpdateQuestionTitle,
                    AppResources.FirmwareUpdateQuestionText,
                    AppResources.Update,
                    AppResources.NotNow);
            }
            if (!PageIsVisible) {
                return;
            }
            // Navigation is posted to the main thread because this may run on a background
            // continuation.
            Device.BeginInvokeOnMainThread(() => NavigationService.TryNavigateAsync(GetNextPage(doFirmwareUpdate)).SafeFireAndForget());
        }

        private async Task RetryConnecting() {
            if (!PageIsVisible) {
                return;
            }
            await _pageDialogService.DisplayAlertAsync(
                AppResources.ConnectionPageFailedConnectionTitle,
                AppResources.ConnectionPageFailedConnectionMessage,
                AppResources.Ok);
            if (!PageIsVisible) {
                return;
            }
            // Clearing the bag and the flag lets the next sighting start a fresh wait. Scanning is
            // stopped and started again so discovery begins anew.
            _seenDevices.Clear();
            _firstBabyHasBeenSpotted = false;
            _discoverer.StopScanning();
            await _discoverer.CheckPermissionsAndStartScanning();
        }

        private Task ContinueWithoutManikin() {
            // Stopping first cancels any pending wait, so an automatic connect cannot navigate
            // away after this choice.
            StopConnecting();

            _sessionManager.ClearSelectedManikin();
            _sessionManager.CreateNewSession(TrainingType.ScenarioWithoutManikin);

            return NavigationService.TryNavigateAsync(nameof(SelectPreBriefPage));
        }

        private string GetNextPage(bool doFirmwareUpdate) {
            // A firmware update takes precedence. Otherwise scenario sessions go to pre-brief
            // selection and all other sessions go to patient case selection.
            if (doFirmwareUpdate) return "FirmwareUpdatePage";
            return _sessionManager.IsScenarioSession ? nameof(SelectPreBriefPage) : "SelectPatientCasePage";
        }
        
        private void StopConnecting() {
            _discoverer.DeviceDiscovered -= DiscovererOnDeviceDiscovered;
            _discoverer.StopScanning();
            // Null until a first sighting has started a wait.
            _waitBeforeConnecting?.Cancel();
            // Cleared so that the discovery handler accepts sightings again if the page is opened
            // again.
            IsConnecting = false;
        }
    }
}
