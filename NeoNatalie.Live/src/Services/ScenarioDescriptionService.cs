/*
 * Stores and looks up custom scenario descriptions in local storage through the scenario
 * repository. Lists are scoped to AppSettings.LastUserId. AddScenarioIfNeeded seeds one default
 * scenario, and title lookup returns an empty string rather than null when there is no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using NewbornTraining.Common.Models.Records;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Storage.Local;

namespace NeoNatalie.Live.Services;
public class ScenarioDescriptionService
{
    private readonly AppSettings _appSettings;
    private readonly ScenarioDescriptionRepository _scenarioRepository;

    public ScenarioDescriptionService(ScenarioDescriptionRepository scenarioDescriptionRepository, AppSettings appSettings)
    {
        (_scenarioRepository, _appSettings) = (scenarioDescriptionRepository, appSettings);
    }

    /// <summary>
    /// Stores a new default scenario in local storage if none exist.
    /// </summary>
    public async Task AddScenarioIfNeeded(Guid userId)
    {
        // The existence check covers scenarios of the current user from settings, while the new
        // scenario gets the userId argument as its owner.
        var scenarioDescriptions = await GetScenarioDescriptions();
        if (scenarioDescriptions.Any())
            return;

        // The title is the localized word for scenario followed by " 1". The same text is used for
        // both Title and Text.
        var defaultTitle = AppResources.Scenario + " 1";
        var scenarioDescription = new CustomScenarioDescription
        {
            Title = defaultTitle,
            Text = defaultTitle,
            Owner = userId
        };
        // The save is not awaited, so the method returns before the write finishes. Any exceptions
        // from it do not reach the caller.
        _scenarioRepository.Save(scenarioDescription).SafeFireAndForget();
    }

    public Task<List<CustomScenarioDescription>> GetScenarioDescriptions()
        => _scenarioRepository.GetRelevantScenariosForOwner(_appSettings.LastUserId);

    /// <summary>
    /// Returns title of the scenario with the given id or an empty string, if none exists.
    /// </summary>
    public async Task<string> GetScenarioTitleById(Guid? id)
    {
        if (id == null)
            return string.Empty;

        // Takes the first entry whose UserScenarioId matches the given id, or null when there is
        // none.
        var dbEntry = (await _scenarioRepository.GetAllWhere(dbo => dbo.UserScenarioId == id.Value)).FirstOrDefault();

        return dbEntry?.Title ?? string.Empty;
    }

    #region Save disable can disable

    public Task Save(CustomScenarioDescription description) => _scenarioRepository.Save(description);

    public Task Disable(CustomScenarioDescription description)
    {
        return _scenarioRepository.Disable(description.UserScenarioId);
    }

    public Task<bool> CanDisable(CustomScenarioDescription description)
    {
        return _scenarioRepository.CanDisable(description.UserScenarioId);
    }

    #endregion
}
