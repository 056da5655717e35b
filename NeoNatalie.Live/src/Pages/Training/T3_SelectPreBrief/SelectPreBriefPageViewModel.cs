/*
 * View model for a page where the learner picks one scenario description before training
 * continues. When the page is shown it loads the descriptions without awaiting them, wraps each in
 * a PreBriefViewModel sorted by title, and restores any choice already held in the SessionManager.
 * Selection is single and toggling, and every change is written back to the SessionManager so
 * later pages can read it. Continue goes on to a patient case page or a scenario intro page,
 * depending on ManikinIsRelevant.
 */
using Prism.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Records;
using AsyncAwaitBestPractices;

namespace NeoNatalie.Live.Pages.Training.T3_SelectPreBrief
{
    public class SelectPreBriefPageViewModel : BaseTrainingPageViewModel
    {
        private readonly SessionManager _sessionManager;
        private readonly ScenarioDescriptionService _scenarioDescriptionService;

        public SelectPreBriefPageViewModel(INavigationService navigationService, SessionManager sessionManager, LearnerService learnerService, ScenarioDescriptionService scenarioDescriptionService, TimeOutService timeOutService) : base(navigationService, sessionManager, timeOutService, learnerService)
        {
            _sessionManager = sessionManager;
            _scenarioDescriptionService = scenarioDescriptionService;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Loading is not awaited, so the base navigation logic can run before the list is
            // filled.
            LoadScenarios().SafeFireAndForget();

            base.OnNavigatedTo(parameters);
        }

        public Command ContinueCommand => new Command(Continue);

        private async void Continue()
        {
            var page = ManikinIsRelevant ? "SelectPatientCasePage" : "ScenarioIntroPage";
            await NavigationService.TryNavigateAsync(page, null);
        }

        public List<PreBriefViewModel> ScenarioDescriptions { get; set; }

        private PreBriefViewModel _selectedPreBriefDescription;
        public PreBriefViewModel SelectedPreBriefDescription
        {
            get => _selectedPreBriefDescription;
            // Assigning does not set the field directly; it goes through ToggleScenarioSelection,
            // so assigning the already selected item clears the selection.
            set => ToggleScenarioSelection(value);
        }
        public bool HasSelectedScenario { get => SelectedPreBriefDescription != null; }
        public string DescriptionText { get => SelectedPreBriefDescription?.Description; }

        async Task LoadScenarios()
        {
            List<CustomScenarioDescription> scenarios = await _scenarioDescriptionService.GetScenarioDescriptions();
            // Each wrapper is given the page's BackgroundColor, and the list is sorted by Title
            // for display.
            ScenarioDescriptions = scenarios.Select(d => new PreBriefViewModel(d, BackgroundColor)).OrderBy(s => s.Title).ToList();
            RaisePropertyChanged(nameof(ScenarioDescriptions));
            // Selects the scenario if it was previously selected
            var scenario = _sessionManager.SelectedScenarioDescription;
            if (scenario != null)
            {
                // If no Id matches, FirstOrDefault yields null and the toggle returns early,
                // leaving the selection unchanged.
                SelectedPreBriefDescription = ScenarioDescriptions.FirstOrDefault(vm => vm.Id == scenario.UserScenarioId);
            }
            RaisePropertyChanged(nameof(SelectedPreBriefDescription));
        }

        public void ToggleScenarioSelection(PreBriefViewModel toggledItem)
        {
            if (toggledItem == null) return;

            // The new state is read before the loop below resets every Selected flag, including
            // this item's.
            var toggledItemNewSelection = !toggledItem.Selected;

            foreach (var item in ScenarioDescriptions)
            {
                item.Selected = false;
            }

            // For example, tapping an unselected item selects only that item, and tapping the
            // selected item leaves nothing selected.
            if(toggledItemNewSelection)
            {
                toggledItem.Selected = true;
                _selectedPreBriefDescription = toggledItem;
                _sessionManager.SelectedScenarioDescription = toggledItem.Value;
            }
            else
            {
                _selectedPreBriefDescription = null;
                _sessionManager.SelectedScenarioDescription = null;
            }

            // The setter is bypassed here, so each dependent property is raised by hand.
            RaisePropertyChanged(nameof(SelectedPreBriefDescription));
            RaisePropertyChanged(nameof(HasSelectedScenario));
            RaisePropertyChanged(nameof(DescriptionText));
        }
    }
}
