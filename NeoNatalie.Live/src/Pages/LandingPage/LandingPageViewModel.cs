/*
 * Backs the landing page with three commands. Two of them start a new session of a given training
 * type and go to learner selection. The third shows an action sheet of localized menu labels and
 * navigates to the page mapped to the chosen label. On arrival the view model either shows a
 * disconnection alert or clears the selected manikin. The shared SessionManager carries the
 * session and manikin state between these steps.
 */
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Enums;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.LandingPage
{
    public partial class LandingPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Built once when the class is first used, with the localized labels as keys. Two equal
        /// labels would make the initializer's Add throw, and the class would then fail to load.
        /// </summary>
        private static readonly Dictionary<string, string> MenuLabelsAndPageNames = new Dictionary<string, string>
        {
            {AppResources.MenuLearners, "LearnersListPage"},
            {AppResources.MenuPrebriefs, $"ListScenariosPage"},
            {AppResources.MenuSettings, $"SettingsPage"},
            {AppResources.MenuSessionQueue, $"SessionQueuePage"}
        };

        private readonly SessionManager _sessionManager;
        private readonly PageDialogService _pageDialogService;

        public LandingPageViewModel(INavigationService navigationService, SessionManager sessionManager, PageDialogService pageDialogService) : base(navigationService, sessionManager)
        {
            // These are embedded-resource names, so they must match the resource paths compiled
            // into the assembly exactly.
            SkillTrainingImageSource = ImageSource.FromResource("NeoNatalie.Live.Pages.LandingPage.Images.SkillTraining.png");
            ScenarioTrainingImageSource = ImageSource.FromResource("NeoNatalie.Live.Pages.LandingPage.Images.ScenarioTraining.png");

            ShowMenu = new AsyncCommand(ShowMenuDialog);

            SkillTrainingText = AppResources.LandingPageSkillTraining;
            ScenarioTrainingText = AppResources.LandingPageScenarioTraining;

            _sessionManager = sessionManager;
            _pageDialogService = pageDialogService;
        }

        /// <summary>
        /// A true "GotDisconnected" parameter shows the alert and keeps the current manikin
        /// selection. Any other arrival clears the selection.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (WasDisconnected(parameters))
            {
                await _pageDialogService.DisplayAlertAsync(AppResources.ConnectionPageDisconnectedTitle,
                    AppResources.ConnectionPageDisconnectedMessage, AppResources.Ok);
            }
            else
            {
                // Reset any prior selections so that the user can choose a manikin
                _sessionManager.ClearSelectedManikin();
            }
        }

        private bool WasDisconnected(INavigationParameters parameters)
        {
            // A missing key reads as false, so ordinary navigation to this page takes the clearing
            // branch.
            return parameters.GetValue<bool>("GotDisconnected");
        }

        /// <summary>
        /// Each read of this property builds a fresh command that captures the training type.
        /// </summary>
        public AsyncCommand NavigateToIndividualSkillTraining => GetGotoLearnersPageCommand(TrainingType.VentilationOnly);

        public AsyncCommand NavigateToScenarioTeamTraining => GetGotoLearnersPageCommand(TrainingType.ScenarioWithManikin);

        public AsyncCommand ShowMenu { get; }

        private async Task ShowMenuDialog()
        {
            // The labels appear in the dictionary's enumeration order, with no title and no
            // destructive button.
            var choice = await _pageDialogService.DisplayActionSheetAsync(null, AppResources.Cancel, null,
                MenuLabelsAndPageNames.Keys.ToArray());

            // This check has to come first, because Dictionary.TryGetValue throws on a null key.
            if (choice == null)
            {
                return;
            }

            // Any text that isn't a menu label, such as the cancel button's, fails the lookup, and
            // nothing happens.
            if (MenuLabelsAndPageNames.TryGetValue(choice, out var pageName))
            {
                await NavigationService.TryNavigateAsync(pageName);
            }
        }

        private AsyncCommand GetGotoLearnersPageCommand(TrainingType trainingType)
        {
            return new AsyncCommand(async () =>
            {
                // The session is created before navigating, so it already exists, with its
                // training type, when the learner selection page loads.
                _sessionManager.CreateNewSession(trainingType);

                await NavigationService.TryNavigateAsync("SelectLearnersPage");
            });
        }

        public ImageSource SkillTrainingImageSource { get; }

        public ImageSource ScenarioTrainingImageSource { get; }

        public string SkillTrainingText { get; }

        public string ScenarioTrainingText { get; }
    }
}
