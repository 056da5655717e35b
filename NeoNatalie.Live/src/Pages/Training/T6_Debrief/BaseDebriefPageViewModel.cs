/*
 * Debrief view model that reads the session summary once at construction and turns it into display
 * strings. If the session manager has no summary, it falls back to GetDummyData. The session
 * duration is always set. Ventilation feedback, patient case and time to first ventilation are
 * filled only when the manikin is relevant; otherwise they stay null. Three commands leave the
 * debrief: ending training clears the selected manikin before navigating, starting a new case
 * targets case selection or the connection page, and repeating targets the intro page for the
 * session kind. Manikin disconnects are ignored here.
 */
using Prism.Navigation;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using Xamarin.Forms;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.FeedBack;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Services;
using System;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief
{
    public class BaseDebriefPageViewModel : BaseTrainingPageViewModel
    {
        /// <summary>
        /// This is the same session manager instance the base class keeps privately.
        /// </summary>
        private readonly SessionManager _sessionManager;
        protected readonly SessionSummary SessionSummary;

        /// <summary>
        /// Debrief pages always use the slow timeout, replacing the base choice that depends on the
        /// session kind.
        /// </summary>
        public override PageTimeoutType PageTimeoutType => PageTimeoutType.Slow;

        protected BaseDebriefPageViewModel(INavigationService navigationService, SessionManager sessionManager, LearnerService learnerService, TimeOutService timeOutService) 
            : base(navigationService, sessionManager, timeOutService, learnerService)
        {
            _sessionManager = sessionManager;
            SessionSummary = sessionManager.Summary ?? SessionSummary.GetDummyData();
            
            SetSessionDuration();

            if (ManikinIsRelevant) 
            {
                SetFeedback();
                SetTimeUntilFirstVentilation();
            }
        }

        private void SetSessionDuration()
        {
            var prefix = IsScenarioSession ? AppResources.DebriefScenarioDurationPrefix : AppResources.DebriefTSkillDurationPrefix;
            // The duration is rebuilt from its total seconds and formatted by TimeService, then
            // prefixed with the scenario or skill label.
            var durationText = TimeService.FormatTimeSpan(TimeSpan.FromSeconds(SessionSummary.Duration.TotalSeconds));
            SessionDurationText = $"{prefix} {durationText}";
        }

        private void SetFeedback()
        {
            var ventilationRate = SessionSummary.VentilationTrainingSummary.VentilationRate;
            // A rate of zero or less shows "N/A". For example, 40 becomes "<label> 40".
            var ventilationText = ventilationRate > 0 ? ventilationRate.ToString() : "N/A";
            AverageVentilationRate = $"{AppResources.DebriefVentilationRate} {ventilationText}";

            // A missing SessionTimedOut value counts as false.
            var ventilationFeedback = TextResolver.GetFeedback(
                SessionSummary.Improvement,
                SessionSummary.Feedback,
                SessionSummary.VentilationTrainingSummary.SessionTimedOut ?? false);

            ImprovementText = ventilationFeedback.ImprovementFromBeforeMessage;
            FeedbackText = ventilationFeedback.NextTimeMessage;

            // The case shown comes from the summary's challenge, not from the session manager's
            // selection that backs SelectedPatientCase.
            var actualPatientCase = SessionSummary.Challenge.ActualPatientCase;

            UsedPatientCase = new PatientCaseControlViewModel(SessionSummary.IsScenarioSession, actualPatientCase);
            PatientCaseHintText = TextResolver.GetPatientCaseTip(actualPatientCase);
        }

        private void SetTimeUntilFirstVentilation()
        {
            // Without a recorded ventilation start, TimeTillFirstVentilation stays null.
            if (!SessionSummary.VentilationStarted.HasValue)
            {
                return;
            }

            var timeUntilVentilation = SessionSummary.VentilationStarted.Value.Subtract(SessionSummary.SessionStart);
            // This is rounded to whole seconds. For example, ventilation starting 12.6 s after
            // session start is formatted as 13 seconds.
            var timeText = TimeService.FormatTimeSpan(TimeSpan.FromSeconds(Math.Round(timeUntilVentilation.TotalSeconds)));
            TimeTillFirstVentilation = $"{AppResources.DebriefTimeTillFirstVentilation} {timeText}";
        }

        public string FeedbackText { get; private set; }
        public string ImprovementText { get; private set; }
        public bool ShowPrebriefTitle { get; set; }
        public PatientCaseControlViewModel UsedPatientCase { get; private set; }
        public string PatientCaseHintText { get; private set; }

        public string SessionDurationText { get; private set; }
        public string TimeTillFirstVentilation { get; private set; }
        public string AverageVentilationRate { get; private set; }

        public string EndTrainingLabel => AppResources.DebriefEndTraining;

        /// <summary>
        /// Each read of this property creates a new AsyncCommand.
        /// </summary>
        public IAsyncCommand EndTraining => new AsyncCommand(DisconnectAndGoToLandingPage);

        private Task DisconnectAndGoToLandingPage()
        {
            // The manikin selection is cleared before navigating, so the next session starts
            // without one.
            _sessionManager.ClearSelectedManikin();
            return NavigationService.GoBackToPageOrRoot("LandingPage");
        }

        public string StartNewCaseLabel
        {
            get { return IsScenarioSession ? AppResources.DebriefScenarioNew : AppResources.DebriefSkillNew; }
        }

        public IAsyncCommand StartNewCase => new AsyncCommand(NavigateToSelectCasePage);

        private Task NavigateToSelectCasePage()
        {
            // With a relevant manikin the user returns to SelectPatientCasePage. Otherwise they
            // return to ConnectionPage.
            return ManikinIsRelevant ? NavigationService.GoBackToPageOrRoot("SelectPatientCasePage"): NavigationService.GoBackToPageOrRoot("ConnectionPage");
        }

        public string RepeatCaseLabel
        {
            get { return IsScenarioSession ? AppResources.DebriefScenarioRepeat : AppResources.DebriefSkillRepeat; }
        }

        public IAsyncCommand RepeatCase => new AsyncCommand(RepeatSameCase);

        private Task RepeatSameCase()
        {
            // Skill sessions go to SkillIntroPage, and every other session goes to
            // ScenarioIntroPage.
            var page = IsSkillSession ? "SkillIntroPage" : "ScenarioIntroPage";
            return NavigationService.GoBackToPageOrRoot(page);
        }

        public bool IsNewDebrief => _sessionManager.IsNewDebrief;
        /// <summary>
        /// This is true only in a scenario session where the manikin is relevant.
        /// </summary>
        public bool ShowVentilationFeedback => IsScenarioSession && ManikinIsRelevant;

        /// <summary>
        /// The base constructor attaches this handler to the manikin's Disconnected event. Through
        /// virtual dispatch this empty override then runs instead of the base navigation, so the
        /// debrief stays on screen.
        /// </summary>
        protected override void OnManikinDisconnected(object sender, string errorMessage)
        { } // Do not navigate away 
    }
}
