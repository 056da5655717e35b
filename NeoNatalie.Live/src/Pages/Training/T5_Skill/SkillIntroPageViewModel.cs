/*
 * Serves the skill intro screen, showing the learner-names text and a patient-case tip. On arrival
 * it subscribes to the session manager's manikin-session-started event and then starts the session
 * without awaiting it. When the event fires, the handler unsubscribes itself and moves to the
 * skill training page on the main thread.
 */
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using AsyncAwaitBestPractices;

namespace NeoNatalie.Live.Pages.Training.T5_Skill
{
    public class SkillIntroPageViewModel : BaseTrainingPageViewModel
    {
        private readonly SessionManager _sessionManager;
        private readonly INavigationService _navigationService;

        public SkillIntroPageViewModel(INavigationService navigationService, LearnerService learnerService, SessionManager sessionManager, TimeOutService timeOutService)
            : base(navigationService, sessionManager, timeOutService, learnerService)
        {
            _sessionManager = sessionManager;
            _navigationService = navigationService;
            // Joined with no separator, so any spacing must come from the resource text.
            NameYouHaveSelected = learnerService.ParticipantNames + AppResources.YouHaveSelected;
            PatientCaseHintText = TextResolver.GetPatientCaseTip(_sessionManager.SelectedPatientCase);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Subscribed before the session starts, so an early start event is not missed.
            _sessionManager.ManikinSessionStarted += OnStudentStartedVentilating;
            // Not awaited; SafeFireAndForget keeps failures from propagating into navigation.
            _sessionManager.StartSession().SafeFireAndForget();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            _sessionManager.ManikinSessionStarted -= OnStudentStartedVentilating;
        }
        
        public string NameYouHaveSelected { get; }

        public string PatientCaseHintText { get; }

        private void OnStudentStartedVentilating(object sender, EventArgs e)
        {
            // Unsubscribing first stops a repeated event from navigating twice.
            _sessionManager.ManikinSessionStarted -= OnStudentStartedVentilating;

            // The event may arrive off the UI thread, so navigation is marshalled to the main
            // thread.
            Device.InvokeOnMainThreadAsync(delegate { _navigationService.TryNavigateAsync("SkillTrainingPage").SafeFireAndForget(); });
        }
    }
}
