/*
 * Loads the custom scenario descriptions from the service each time the page is navigated to,
 * wraps each one in a ScenarioViewModel and publishes them sorted by title. Adding and opening an
 * existing scenario both go through OpenEditPage, which hands the ScenarioViewModel to the edit
 * page as a navigation parameter. A new scenario gets a fresh Guid and the last user id as owner,
 * with nothing else filled in.
 */
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Records;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Pages.ActionMenu.CustomScenarios
{
    public class ListScenariosPageViewModel : BasePageViewModel
    {
        private readonly AppSettings _appSettings;
        private readonly INavigationService _navigationService;
        private readonly ScenarioDescriptionService _scenarioDescriptionService;

        public string PageTitle { get; } = AppResources.MenuPrebriefs;

        public ListScenariosPageViewModel(ScenarioDescriptionService scenarioDescriptionService, INavigationService navigationService, SessionManager sessionManager, AppSettings appSettings) : base(navigationService, sessionManager)
        {
            _scenarioDescriptionService = scenarioDescriptionService;
            _navigationService = navigationService;
            _appSettings = appSettings;

            AddScenario = new AsyncCommand(AddScenarioClicked);
        }

        private Task AddScenarioClicked()
        {
            // Title and Text are left null, so HasChanged starts false and only turns true once
            // the user types something.
            var newScenario = new ScenarioViewModel(new CustomScenarioDescription() { UserScenarioId = Guid.NewGuid(), Owner = _appSettings.LastUserId });
            return OpenEditPage(newScenario);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The load is not awaited, so Scenarios keeps its old value (null on first visit)
            // until the service answers; it reloads on every arrival, including the return from
            // the edit page.
            LoadDataAsync().SafeFireAndForget();
        }

        private async Task LoadDataAsync()
        {
            var result = await _scenarioDescriptionService.GetScenarioDescriptions();

            // The whole list is replaced rather than updated in place; with the default string
            // comparer, scenarios with a null title sort first.
            Scenarios = result
                .Select(d => new ScenarioViewModel(d))
                .OrderBy(s => s.Title)
                .ToList();

            // Scenarios has a plain auto-property setter that raises nothing, so bindings only see
            // the new list through this call.
            RaisePropertyChanged(nameof(Scenarios));
        }

        public List<ScenarioViewModel> Scenarios { get; private set; }

        public AsyncCommand AddScenario { get; }
        public string AddButtonText => AppResources.EditScenariosAdd;

        public Task OpenEditPage(ScenarioViewModel selectedScenario)
        {
            var parameters = new NavigationParameters
            {
                { "EditScenarioKey", selectedScenario }
            };

            // The edit page gets this same ScenarioViewModel instance under the key
            // "EditScenarioKey", so any changes it makes show up on this object.
            return _navigationService.TryNavigateAsync("EditScenarioPage", parameters);
        }
    }
}
