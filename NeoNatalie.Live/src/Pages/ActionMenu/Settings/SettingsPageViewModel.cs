/*
 * Backs the settings page. It binds toggles straight through to AppSettings, runs login, logout,
 * sync and local-storage clearing as commands, and shows the current user. User state is read from
 * App.LoggedInUser each time the page is navigated to and after every login or logout.
 * IsRefreshingUser is set to true around those calls so the view can show progress, and it is
 * reset in a finally block. A tap counter unlocks a hidden feature after repeated taps unless test
 * mode already enables it.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.PlatformImplementations;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Storage;
using NeoNatalie.Live.Storage.Remote;
using Prism.Navigation;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.ActionMenu.Settings
{
    public class SettingsPageViewModel : BasePageViewModel
    {
        private readonly LocalStorageService _localStorageService;
        private readonly StorageSync _storageSync;
        private readonly AppSettings _settings;

        /// <summary>
        /// Counts taps on the hidden-feature target for the lifetime of this view model and is
        /// never reset.
        /// </summary>
        private int _tapCounter;

        public SettingsPageViewModel(
            AppSettings settings,
            IAppVersionProvider appVersionProvider,
            INavigationService navigationService,
            LocalStorageService localStorageService,
            StorageSync storageSync,
            ApiSelectorViewModel apiSelectorViewModel,
            SessionManager sessionManager) : base(navigationService, sessionManager)
        {
            _localStorageService = localStorageService;
            _storageSync = storageSync;
            _settings = settings;

            ApiSelectorViewModel = apiSelectorViewModel;
            LoginCommand = new AsyncCommand(Login);
            LogoutCommand = new AsyncCommand(Logout);
            HiddenFeatureTapped = new Command(OnHiddenFeatureTapped);
            // When test mode is already on, the hidden feature is shown at once without any taps.
            HiddenFeatureEnabled = _settings.IsInTestMode;
            ClearLocalStorageCommand = new Command(ClearLocalStorage);

            SyncCommand = new AsyncCommand(Sync);
            GotoBabiesPageCommand = new AsyncCommand(GotoBabiesPage);

            PageTitle = AppResources.MenuSettings;
            SoftwareVersionText = appVersionProvider.GetVersion();
            SoftwareVersionLabel = AppResources.SoftwareVersion;
            ShowHeartRateText = AppResources.ShowHeartRateQuestionMark;
        }

        private async Task GotoBabiesPage()
        {
            await NavigationService.TryNavigateAsync("DebugPage");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // User state is re-read on every visit, so a login made elsewhere shows up when the
            // page reopens.
            RefreshLoggedInUser();
        }

        public AsyncCommand LoginCommand { get; }
        public AsyncCommand LogoutCommand { get; }
        public ICommand HiddenFeatureTapped { get; }
        public ICommand ClearLocalStorageCommand { get; }
        public AsyncCommand SyncCommand { get; }

        public bool IsLoggedIn { get; private set; }
        public bool NotLoggedIn => !IsLoggedIn;
        public string LoggedInAsText { get; private set; }
        /// <summary>
        /// Comes from the stored last user id rather than from App.LoggedInUser. It is re-raised
        /// whenever the user state is refreshed.
        /// </summary>
        public string LoggedInId => _settings.LastUserId.ToString();

        public string PageTitle { get; }

        public string SoftwareVersionText { get; }
        public string SoftwareVersionLabel { get; }
        public string ShowHeartRateText { get; }
        public bool HiddenFeatureEnabled { get; private set; }

        public ApiSelectorViewModel ApiSelectorViewModel { get; set; }

        /// <summary>
        /// These settings properties write directly into AppSettings and then notify the view, so
        /// the page and the stored setting never diverge.
        /// </summary>
        public bool DoShowHeartRate
        {
            get => _settings.ShowHeartRate;
            set
            {
                _settings.ShowHeartRate = value;
                RaisePropertyChanged(nameof(DoShowHeartRate));
            }
        }

        public bool IsInTestMode
        {
            get => _settings.IsInTestMode;
            set
            {
                _settings.IsInTestMode = value;
                RaisePropertyChanged(nameof(IsInTestMode));
            }
        }

        public bool IsRefreshingUser { get; private set; }
        public bool IsNotRefreshingUser => !IsRefreshingUser;
        public AsyncCommand GotoBabiesPageCommand { get; }

        /// <summary>
        /// The finally block clears the busy state even if LoginAsync throws. In that case
        /// RefreshLoggedInUser is skipped and the previous user state stays on screen.
        /// </summary>
        private async Task Login()
        {
            try
            {
                UpdateIsRefreshingUser(true);
                await App.LoginAsync();
                RefreshLoggedInUser();
            }
            finally
            {
                UpdateIsRefreshingUser(false);
            }
        }

        /// <summary>
        /// IsNotRefreshingUser is computed, so it needs its own notification whenever the
        /// underlying flag changes.
        /// </summary>
        private void UpdateIsRefreshingUser(bool isRefreshing)
        {
            IsRefreshingUser = isRefreshing;
            RaisePropertyChanged(nameof(IsRefreshingUser));
            RaisePropertyChanged(nameof(IsNotRefreshingUser));
        }

        /// <summary>
        /// MissingDataAgreement can be true only for a logged-in user who has not approved. Logging
        /// out clears both agreement fields so no stale warning remains.
        /// </summary>
        private void RefreshLoggedInUser()
        {
            var loggedInUser = App.LoggedInUser;
            if (loggedInUser != null)
            {
                IsLoggedIn = true;
                LoggedInAsText = AppResources.LoggedInAs + ": " + loggedInUser.UserName;
                MissingDataAgreement = !loggedInUser.ApprovedNeoNatalie;
                MissingDataAgreementText = AppResources.DataAgreementMissing;
            }
            else
            {
                MissingDataAgreement = false;
                MissingDataAgreementText = "";
                IsLoggedIn = false;
                LoggedInAsText = AppResources.NotLoggedIn;
            }

            // The computed NotLoggedIn and LoggedInId are notified alongside the stored values
            // they depend on.
            RaisePropertyChanged(nameof(IsLoggedIn));
            RaisePropertyChanged(nameof(NotLoggedIn));
            RaisePropertyChanged(nameof(LoggedInAsText));
            RaisePropertyChanged(nameof(LoggedInId));
            RaisePropertyChanged(nameof(MissingDataAgreement));
            RaisePropertyChanged(nameof(MissingDataAgreementText));
        }

        public bool MissingDataAgreement { get; set; }

        public string MissingDataAgreementText { get; set; }

        /// <summary>
        /// This value is read-only here and raises no change notification, so it reflects the
        /// setting as it was when the view first read it.
        /// </summary>
        public int DaysBeforeDeletingSessions => _settings.DaysBeforeDeletingSession;

        public bool AlwaysAskForFirmwareUpdate
        {
            get => _settings.AlwaysAskForFirmwareUpdate;
            set
            {
                _settings.AlwaysAskForFirmwareUpdate = value;
                RaisePropertyChanged(nameof(AlwaysAskForFirmwareUpdate));
            }
        }

        /// <summary>
        /// The logged-out state is shown immediately after LogOut returns. The finally block then
        /// recomputes everything from App.LoggedInUser, including the agreement fields. It also
        /// runs if LogOut throws, so the screen reflects whatever user state actually remains.
        /// </summary>
        private async Task Logout()
        {
            try
            {
                UpdateIsRefreshingUser(true);
                await App.LogOut();
                IsLoggedIn = false;
                LoggedInAsText = AppResources.NotLoggedIn;
                RaisePropertyChanged(nameof(IsLoggedIn));
                RaisePropertyChanged(nameof(NotLoggedIn));
                RaisePropertyChanged(nameof(LoggedInAsText));
                RaisePropertyChanged(nameof(LoggedInId));
            }
            finally
            {
                RefreshLoggedInUser();
                UpdateIsRefreshingUser(false);
            }
        }

        private Task Sync()
        {
            // The sync task is returned rather than awaited here, so AsyncCommand awaits it and
            // observes its completion.
            return _storageSync.SynchronizeAllAsync();
        }

        private void OnHiddenFeatureTapped()
        {
            // The counter is compared before it is incremented. Taps one to seven see the values 0
            // to 6 and return. The eighth tap sees 7, fails the test and enables the feature.
            // Every later tap enables it again.
            if (_tapCounter++ < 7) return;

            HiddenFeatureEnabled = true;
            RaisePropertyChanged(nameof(HiddenFeatureEnabled));
        }

        private void ClearLocalStorage()
        {
            // Clearing is not awaited, so the command returns before the storage is actually
            // cleared.
            _localStorageService.ClearLocalStorage().SafeFireAndForget();
        }
    }
}
