using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using Zalrevel.BLE.Carbon;
using NeoNatalie.Live.Pages.Base;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Services.Database;
using NeoNatalie.Live.Services.Navigation;
using NeoNatalie.Live.Services.Statistics;
using NeoNatalie.Live.Services.Storage;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using NeoNatalie.Live.Localization;
using System.Runtime.CompilerServices;
using NewbornTraining.Common.Services.Navigation;

namespace NeoNatalie.Live.Pages.LandingPage
{
    /// <summary>
    /// View model for the start screen: a menu command and two tile commands that navigate through
    /// the Shell.
    /// </summary>
    public class LandingPageViewModel : NeoNatalieBaseViewModel
    {
        public LandingPageViewModel()
        {
            // Each command wraps an async method so a tap awaits navigation rather than blocking
            // the UI thread.
            ShowMenu = new AsyncCommand(PerformShowMenu);

            NavigateToIndividualSkillTraining = new AsyncCommand(PerformNavigateToIndividualSkillTraining);
            NavigateToScenarioTeamTraining = new AsyncCommand(PerformNavigateToScenarioTeamTraining);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
        }

        private async Task PerformShowMenu()
        {
            // The "//" prefix makes this an absolute Shell route, so it replaces the current
            // navigation stack instead of pushing onto it.
            await Shell.Current.GoToAsync("//Menu");
        }

        public AsyncCommand ShowMenu { get; }

        #region Skill training

        public AsyncCommand NavigateToIndividualSkillTraining { get; }
        /// <summary>
        /// Always null, so the tile's image shows nothing and only the label text is visible.
        /// </summary>
        public ImageSource SkillTrainingImageSource => null;

        private async Task PerformNavigateToIndividualSkillTraining()
        {
            // A relative route, pushed on top of the landing page so back navigation returns here.
            await Shell.Current.GoToAsync("AvailableIndividualSkillTrainingPage");
        }

        #endregion

        #region Scenario training

        public AsyncCommand NavigateToScenarioTeamTraining { get; }
        public ImageSource ScenarioTrainingImageSource => null;
        
        private async Task PerformNavigateToScenarioTeamTraining()
        {
            await Shell.Current.GoToAsync("AvailableScenarioTrainingPage");
        }
        #endregion
    }
}
