/*
 * Backs the debrief page shown after a training session. The constructor picks the title and
 * starts a background lookup that fills the prebrief label once the matching scenario description
 * arrives. Leaving the page tells the session manager to stop the manikin crying. Commands let the
 * user silence the manikin or open the graph page, and the results label changes with the session
 * type.
 */
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Session;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Pages.Training.T6_Debrief.Graph;
using System.Linq;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief
{
    public class DebriefPageViewModel : BaseDebriefPageViewModel
    {
        private readonly SessionManager _sessionManager;

        public DebriefPageViewModel(INavigationService navigationService, SessionManager sessionManager, ScenarioDescriptionService scenarioDescriptionService, LearnerService learnerService, TimeOutService timeOutService) : base(navigationService, sessionManager, learnerService, timeOutService)
        {
            _sessionManager = sessionManager;
            Title = IsSkillSession ? AppResources.DebriefTitleSkillTraining : AppResources.DebriefTitleScenario;
            // When the session manager has no summary, the one from GetDummyData is used, so the
            // scenario lookup still runs.
            var summary = _sessionManager.Summary ?? NewbornTraining.Common.Models.Records.SessionSummary.GetDummyData();
            // A constructor cannot await, so the lookup runs fire-and-forget and announces its
            // result through property-change events.
            FillPreBriefTextAsync(scenarioDescriptionService, summary.UserScenarioId).SafeFireAndForget();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            // Runs without waiting, so navigation does not block on the manikin call.
            ManikinStopCryingAsync().SafeFireAndForget();
        }

        /// <summary>
        /// Use <see cref="ScenarioDescriptionService"/> to find a custom scenario with UserScenarioId equal to
        /// that stated in <see cref="NewbornTraining.Common.Models.Records.SessionSummary"/>.
        /// If found, use the title for the prebrief label.
        /// </summary>
        private async Task FillPreBriefTextAsync(ScenarioDescriptionService scenarioDescriptionService, Guid? userScenarioId)
        {
            // Takes the first match; a null userScenarioId matches a description whose
            // UserScenarioId is also null, since two null Guid? values compare equal.
            var scenarioDescription = (await scenarioDescriptionService.GetScenarioDescriptions())
                .FirstOrDefault(s => s.UserScenarioId == userScenarioId);
            // With no match or an empty title, PreBrief and ShowPrebriefTitle keep their earlier
            // values.
            if (scenarioDescription is null || string.IsNullOrEmpty(scenarioDescription.Title))
            {
                return;
            }

            PreBrief = AppResources.DebriefScenario + " " + scenarioDescription.Title;
            ShowPrebriefTitle = true;

            // The lookup ends after binding, so these explicit raises make the view show the new
            // text.
            RaisePropertyChanged(nameof(PreBrief));
            RaisePropertyChanged(nameof(ShowPrebriefTitle));
        }

        public bool ShowStopCryButton => ManikinIsRelevant && IsNewDebrief;
        public string StopCryingText => AppResources.DebriefStopBabyCry;
        /// <summary>
        /// A new command is built on each read of this property.
        /// </summary>
        public AsyncCommand StopCrying => new AsyncCommand(ManikinStopCryingAsync);
        private Task ManikinStopCryingAsync() => _sessionManager.ForceBabyToStopCryingAsync();
        public string ShowResultsLabel => IsScenarioSession ? AppResources.DebriefResultsScenario : AppResources.DebriefResultsSkill;
        public IAsyncCommand ShowResults => new AsyncCommand(NavigateToGraphPage);
        /// <summary>
        /// Navigates to the graph page by name, passing no parameters.
        /// </summary>
        private Task NavigateToGraphPage() => NavigationService.TryNavigateAsync(nameof(DebriefGraphPage), null);
        public string Title { get; }
        public string Participants { get; }
        public string Description { get; }
        public string PreBrief { get; internal set; }
        public string Discuss1 => AppResources.DebriefDiscuss1;
        public string Discuss2 => AppResources.DebriefDiscuss2;
        public string Discuss3 => AppResources.DebriefDiscuss3;
        public string Discuss4 => AppResources.DebriefDiscuss4;
    }
}
