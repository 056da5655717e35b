/*
 * Backs the patient-case selection page by building one control view model per patient case. It
 * keeps a single selection by clearing every item's flag before setting the chosen one, and stores
 * the chosen case on the session manager. On continue, it either navigates to the scenario or
 * skill intro page or shows an alert when nothing is selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using Prism.Navigation;
using Prism.Services;

namespace NeoNatalie.Live.Pages.Training.T4_SelectPatientCase
{
    public class SelectPatientCasePageViewModel : BaseTrainingPageViewModel
    {
        private readonly SessionManager _sessionManager;
        private readonly PageDialogService _pageDialogService;
        private readonly LearnerService _learnerService;
        private PatientCaseControlViewModel _selectedPatientCaseControlViewModel;

        public SelectPatientCasePageViewModel(INavigationService navigationService, SessionManager sessionManager, PageDialogService pageDialogService, LearnerService learnerService, TimeOutService timeOutService)
            : base(navigationService, sessionManager, timeOutService, learnerService)
        {
            _sessionManager = sessionManager;
            _pageDialogService = pageDialogService;
            _learnerService = learnerService;

            // Scenario sessions leave out Random; every other case gets a control view model,
            // built once here, so the list is fixed for the page's lifetime.
            PatientCaseControlViewModels = PatientCaseChallengeResolver.AllPatientCases
                .Where(p => p != PatientCase.Random || !IsScenarioSession)
                .Select(patientCase => new PatientCaseControlViewModel(IsScenarioSession, patientCase))
                .ToList();

        }

        /// <summary>
        /// Scenario sessions show the PrepareScenario text; otherwise the title greets the learner
        /// by the participant names from LearnerService.
        /// </summary>
        public string Title => IsScenarioSession ? PrepareScenario : $"{AppResources.Welcome} {_learnerService.ParticipantNames}!";
        public bool HasSelectedPatientCase => _selectedPatientCaseControlViewModel != null;

        public List<PatientCaseControlViewModel> PatientCaseControlViewModels { get; }

        public PatientCaseControlViewModel SelectedPatientCaseControlViewModel
        {
            get => _selectedPatientCaseControlViewModel;
            set
            {
                _selectedPatientCaseControlViewModel = value;

                // A null value clears the stored selection but leaves the session's selected case
                // and the items' Selected flags unchanged.
                if (value != null)
                {
                    _sessionManager.SelectedPatientCase = value.PatientCase;

                    // Clearing all flags before setting value keeps at most one item highlighted,
                    // including when the same item is picked again.
                    PatientCaseControlViewModels.ForEach(vm =>
                    {
                        vm.Selected = false;
                    });

                    value.Selected = true;
                }

                RaisePropertyChanged(nameof(HasSelectedPatientCase));
            }
        }

        /// <summary>
        /// Each read of this property builds a new command instance.
        /// </summary>
        public AsyncCommand ContinueCommand => new AsyncCommand(Continue);

        private Task Continue()
        {
            // Continuing without a selection shows an alert and stays on the page instead of
            // navigating.
            return HasSelectedPatientCase
                ? GotoNextPageAsync()
                : _pageDialogService.DisplayAlertAsync(AppResources.SelectPatientCasePageNoCaseTitle, AppResources.SelectPatientCasePageNoCaseMessage, AppResources.Ok);
        }

        private async Task GotoNextPageAsync()
        {
            // The target page is chosen by name from the session manager's IsScenarioSession, so a
            // scenario session goes to ScenarioIntroPage.
            var page = _sessionManager.IsScenarioSession ? "ScenarioIntroPage" : "SkillIntroPage";
            await NavigationService.TryNavigateAsync(page);
        }
    }
}
