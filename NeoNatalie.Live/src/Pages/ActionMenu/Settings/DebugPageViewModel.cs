/*
 * Shows the manikins that the discoverer reports while this page is open, and connects to one when
 * it is tapped. Subscribing and scanning start when the page is navigated to and stop when it is
 * navigated from. Tapping connects through the session manager, then moves on to the firmware
 * update page.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using NeoNatalie.Live.Manikin;
using NeoNatalie.Live.Session;
using Prism.Navigation;

namespace NeoNatalie.Live.Pages.ActionMenu.Settings
{
    public class DebugPageViewModel : BasePageViewModel
    {
        private readonly Discoverer _discoverer;
        private readonly SessionManager _sessionManager;

        public ObservableCollection<DiscoveredManikinViewModel> Manikins { get; }

        public bool IsBusy { get; set; }

        public DebugPageViewModel
        (INavigationService navigationService,
            SessionManager sessionManager,
            Discoverer discoverer)
        : base(navigationService, sessionManager)
        {
            Manikins = new ObservableCollection<DiscoveredManikinViewModel>();
            _sessionManager = sessionManager;
            _discoverer = discoverer;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Detached again in OnNavigatedFrom, so discoveries stop reaching this list once the
            // page is left.
            _discoverer.DeviceDiscovered += DiscovererOnDeviceDiscovered;
            // Scanning runs without being awaited, so navigation to the page is not held up.
            _discoverer.CheckPermissionsAndStartScanning().SafeFireAndForget();
        }

        private void DiscovererOnDeviceDiscovered(object sender, DiscoveredManikinViewModel manikin)
        {
            // Repeat reports of the same Id are dropped, so each device appears once.
            if(Manikins.All(m => m.Id != manikin.Id))
            {
                Manikins.Add(manikin);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _discoverer.DeviceDiscovered -= DiscovererOnDeviceDiscovered;
            _discoverer.StopScanning();
        }

        public async Task ManikinTapped(DiscoveredManikinViewModel discoveredManikinViewModel)
        {
            IsBusy = true;
            // IsBusy has a plain setter that raises no change notification, so the change is
            // announced here.
            RaisePropertyChanged(nameof(IsBusy));
            try
            {
                await _sessionManager.SetDeviceAndConnect(discoveredManikinViewModel.Device);
                // Runs only after the connect has finished, so a failed connect skips navigation.
                await NavigationService.TryNavigateAsync("FirmwareUpdatePage", null);
            }
            finally
            {
                // Cleared in finally, so a failed connect or navigation does not leave the page
                // busy.
                IsBusy = false;
                RaisePropertyChanged(nameof(IsBusy));
            }
        }
    }
}
