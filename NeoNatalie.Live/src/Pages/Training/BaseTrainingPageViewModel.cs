/*
 * Shared view model for training pages that builds header texts from the learner service and
 * session manager at construction and wraps the selected patient case for display. When the
 * current manikin disconnects while the page is visible and the manikin matters, it returns to the
 * navigation root with a "GotDisconnected" parameter. Scenario sessions get the slow page timeout
 * and other sessions the quick one.
 */
using Prism.Mvvm;
using Prism.Navigation;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Localization;
using AsyncAwaitBestPractices.MVVM;
using AsyncAwaitBestPractices;
using Xamarin.Forms;
using System.Diagnostics;
using System;
using Zalrevel.BLE;

namespace NeoNatalie.Live.Pages.Training
{
    public class BaseTrainingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// This holds the same instance the base class exposes as NavigationService.
        /// </summary>
        private readonly INavigationService _navigationService;
        private readonly SessionManager _sessionManager;

        public BaseTrainingPageViewModel(INavigationService navigationService, SessionManager sessionManager, TimeOutService timeOutService, LearnerService learnerService)
            : base(navigationService, sessionManager, timeOutService)
        {
            _navigationService = navigationService;
            _sessionManager = sessionManager;

            SelectedLearnerHeader = learnerService.GetLearnersHeader();

            // NotSelected means no case was chosen, and SelectedPatientCase then stays null.
            if (sessionManager.SelectedPatientCase != NewbornTraining.Common.Models.Enums.PatientCase.NotSelected)
            {
                SelectedPatientCase = new PatientCaseControlViewModel(sessionManager.IsScenarioSession, sessionManager.SelectedPatientCase);
            }

            // This can be null. In that case SelectedPrebriefHeader also stays null.
            SelectedPrebrief = sessionManager.SelectedScenarioDescription;

            if (SelectedPrebrief != null)
            {
                // The scenario title is inserted into the localized SelectedPreBrief template.
                SelectedPrebriefHeader = String.Format(AppResources.SelectedPreBrief, SelectedPrebrief.Title);
            }

            // The handler is attached only if a manikin exists at construction, so a manikin set
            // later raises no callback here.
            if (sessionManager.CurrentManikin != null)
            {
                sessionManager.CurrentManikin.Disconnected += OnManikinDisconnected;
            }
        }
        public string SelectedLearnerHeader { get; }
        public string SelectedPrebriefHeader { get; }

        public PatientCaseControlViewModel SelectedPatientCase { get; }
        public NewbornTraining.Common.Models.Records.CustomScenarioDescription SelectedPrebrief { get; }

        public string SelectedPatientCaseHeader => AppResources.SelectPatientCase;
        public string PrepareScenario => AppResources.PrepareScenario;
        public string ContinueText => AppResources.Continue;
        public string CancelText => AppResources.Cancel;

        public override PageTimeoutType PageTimeoutType => IsScenarioSession ? PageTimeoutType.Slow : PageTimeoutType.Quick;

        protected virtual void OnManikinDisconnected(object sender, string errorMessage)
        {
            Log.Debug("OnManikinDisconnected at BaseTrainingPageViewModel");

            // Both conditions are checked when the event arrives. The navigation itself is
            // dispatched to the main thread because it changes the UI.
            if (PageIsVisible && _sessionManager.ManikinIsRelevant)
            {
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    // The "GotDisconnected" flag travels with the navigation to the root page.
                    var navigationParameters = new NavigationParameters
                    {
                        { "GotDisconnected", true }
                    };
                    await _navigationService.GoBackToRootAsync(navigationParameters);
                });
            }
        }
    }
}
