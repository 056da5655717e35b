/*
 * Backs the scenario intro page: the constructor hands its services to the base training view
 * model and may retitle the selected patient case, and a button command moves the learner on to
 * the scenario page.
 */
using AsyncAwaitBestPractices;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using Prism.Navigation;
using Xamarin.Forms;
using NewbornTraining.Common.Models.Enums;
using NeoNatalie.Live.Localization;

namespace NeoNatalie.Live.Pages.Training.T5_Scenario
{
    public class ScenarioIntroPageViewModel : BaseTrainingPageViewModel
    {
        public ScenarioIntroPageViewModel
        (
            INavigationService navigationService,
            SessionManager sessionManager,
            LearnerService learnerService,
            TimeOutService timeOutService
        )
            : base(navigationService, sessionManager, timeOutService, learnerService)
        {
            // Only the manikin scenario retitles the case; other training types keep its own
            // title.
            if (sessionManager.SelectedTrainingType == TrainingType.ScenarioWithManikin)
            {
                this.SelectedPatientCase.OverrideTitle(AppResources.BabysConditionAtBirth);
            }
        }

        /// <summary>
        /// Each read of this property builds a new Command.
        /// </summary>
        public Command BabyBornCommand => new Command(BabyBornClicked);

        private void BabyBornClicked()
        {
            // Navigation is started without awaiting, so the click handler returns at once.
            NavigationService.TryNavigateAsync("ScenarioPage", null).SafeFireAndForget();
        }
    }
}
