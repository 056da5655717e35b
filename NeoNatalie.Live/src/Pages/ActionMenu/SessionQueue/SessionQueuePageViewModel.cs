/*
 * Backs a page that lists stored sessions newest first and opens one for debrief viewing. On
 * navigation it loads every session from the repository, wraps each in an item view model, and
 * notifies bindings of the new list. It then warns a logged-in user who lacks approval. Opening an
 * item loads that session's summary, passes it to the session manager, and navigates to the
 * debrief page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Storage.Local;
using Prism.Navigation;
using Prism.Services;

namespace NeoNatalie.Live.Pages.ActionMenu.SessionQueue
{
    public class SessionQueuePageViewModel : BasePageViewModel
    {
        private readonly SessionRepository _sessionRepository;
        private readonly ScenarioDescriptionService _scenarioDescriptionService;
        private readonly AppSettings _settings;
        private readonly SessionManager _sessionManager;
        private readonly PageDialogService _pageDialogService;

        public SessionQueuePageViewModel(
            SessionRepository sessionRepository,
            INavigationService navigationService,
            ScenarioDescriptionService scenarioDescriptionService,
            AppSettings settings,
            SessionManager sessionManager, 
            PageDialogService pageDialogService) : base(navigationService, sessionManager)
        {
            _sessionRepository = sessionRepository;
            _scenarioDescriptionService = scenarioDescriptionService;
            _settings = settings;
            _sessionManager = sessionManager;
            _pageDialogService = pageDialogService;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            
            var sessions = await _sessionRepository.GetAll();

            // Sorting is by each stored instance's SessionStart, descending, so the latest session
            // comes first.
            Queue = sessions
                .OrderByDescending(dbo => dbo.Instance.SessionStart)
                .Select(dbo => new SessionQueueItemViewModel(dbo, _scenarioDescriptionService)).ToList();

            // Queue's private setter raises no notification itself, so bound views see the new
            // list only through this call.
            RaisePropertyChanged(nameof(Queue));

            if (App.UserIsLoggedIn && !App.LoggedInUser.ApprovedNeoNatalie)
            {
                // A null cancel text leaves OK as the only button.
                await _pageDialogService.DisplayAlertAsync(AppResources.NoPermissionToUploadTitle, AppResources.DataAgreementMissing, null,
                    AppResources.Ok);
            }
        }
        

        public string PageTitle => AppResources.MenuSessionQueue;

        public List<SessionQueueItemViewModel> Queue { get; private set; }

        public async Task OpenSession(SessionQueueItemViewModel sessionViewModel)
        {
            var summary = await _sessionRepository.GetSummaryById(sessionViewModel.SessionId);

            // The summary is handed to the shared session manager before navigation starts.
            _sessionManager.SetupSummaryForDebriefViewing(summary);

            await NavigationService.TryNavigateAsync("DebriefPage", null);
        }
    }
}
