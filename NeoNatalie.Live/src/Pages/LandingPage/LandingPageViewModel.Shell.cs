using System.Threading.Tasks;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.LandingPage
{
    /// <summary>
    /// Shell routes for the start screen's menu and tiles; the app navigates through Prism instead
    /// (LandingPageViewModel.cs).
    /// </summary>
    public partial class LandingPageViewModel
    {
        private async Task PerformShowMenu()
        {
            // The "//" prefix makes this an absolute Shell route, so it replaces the current
            // navigation stack instead of pushing onto it.
            await Shell.Current.GoToAsync("//Menu");
        }

        #region Skill training

        private async Task PerformNavigateToIndividualSkillTraining()
        {
            // A relative route, pushed on top of the landing page so back navigation returns here.
            await Shell.Current.GoToAsync("AvailableIndividualSkillTrainingPage");
        }

        #endregion

        #region Scenario training

        private async Task PerformNavigateToScenarioTeamTraining()
        {
            await Shell.Current.GoToAsync("AvailableScenarioTrainingPage");
        }
        #endregion
    }
}
