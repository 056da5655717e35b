/*
 * SynchronizeAllAsync runs learners, then scenarios, then sessions, each wrapped by
 * TrySynchronizeAsync. That wrapper skips the step while nobody is signed in and logs failures
 * instead of throwing, so a failure in one kind does not stop the next. For learners and
 * scenarios, local changes are posted before the remote list is fetched and applied to the local
 * rows, so local edits reach the server before the download is written over them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Storage.Local;
using NeoNatalie.Live.Storage.Remote;
using NeoNatalie.Live.Storage.Remote.DTOs;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Interfaces;
using NewbornTraining.Common.Models.Records;
using Zalrevel.BLE;

namespace NeoNatalie.Live.Storage
{
    /// <summary>
    /// While a user is signed in: uploads what changed locally (not posted, updated, disabled) and
    /// marks it synced, then takes the owner's learners and scenarios from the web API. Sessions go
    /// up only for a user with the data agreement.
    /// </summary>
    public class StorageSync
    {
        /// <summary>
        /// The statuses uploaded, in this order; a row in any other status is not sent.
        /// </summary>
        private static readonly CloudStatus[] ChangedLocally = { CloudStatus.NotPosted, CloudStatus.UpdatedLocally, CloudStatus.Disabled };
        private readonly LocalStorageService _localStorage;
        private readonly MappingService _mappingService;
        private readonly TrainingApiClient _api;
        private readonly AppSettings _appSettings;

        public StorageSync(LocalStorageService localStorage, MappingService mappingService, TrainingApiClient api, AppSettings appSettings)
            => (_localStorage, _mappingService, _api, _appSettings) = (localStorage, mappingService, api, appSettings);

        public async Task SynchronizeAllAsync()
        {
            await TrySynchronizeLearnersAsync();
            await TrySynchronizeScenariosAsync();
            await TrySynchronizeSessionsAsync();
        }

        public Task TrySynchronizeLearnersAsync() => TrySynchronizeAsync("learners", async owner =>
        {
            var learners = _localStorage.Learners;
            // A failed post throws out of the loop, so later rows stay unsynced and this kind's
            // download is skipped until the next run.
            await UploadAsync(learners, dbo => _api.PostLearnerAsync(_mappingService.Map<LearnerDto>(dbo)), dbo => dbo.LearnerId);
            foreach (var learner in await _api.GetLearnersAsync(owner))
                await learners.OverrideWithRemoteData(learner);
        });

        public Task TrySynchronizeScenariosAsync() => TrySynchronizeAsync("scenarios", async owner =>
        {
            var scenarios = _localStorage.Scenarios;
            await UploadAsync(scenarios, dbo => _api.PostScenarioAsync(_mappingService.Map<CustomScenarioDescription>(dbo)), dbo => dbo.UserScenarioId);
            foreach (var scenario in await _api.GetScenariosAsync(owner))
                await scenarios.OverrideWithRemoteData(scenario);
        });

        /// <summary>
        /// Sessions go up only when the signed-in user has ApprovedNeoNatalie; otherwise nothing is
        /// sent and their statuses stay unchanged. LoggedInUser is not null here because
        /// TrySynchronizeAsync checks sign-in first.
        /// </summary>
        public Task TrySynchronizeSessionsAsync() => TrySynchronizeAsync("sessions", owner => App.LoggedInUser.ApprovedNeoNatalie
            ? UploadAsync(_localStorage.Sessions, dbo => _api.PostSessionAsync(dbo.Instance), dbo => dbo.Id)
            : Task.CompletedTask);

        private async Task UploadAsync<T, TD>(GenericRepository<T, TD> repository, Func<TD, Task> post, Func<TD, Guid> id)
            where TD : class, IStorageStatus, new()
        {
            // Only rows owned by LastUserId are sent, although the repository query returns rows
            // of every owner with that status.
            var owner = _appSettings.LastUserId;
            foreach (var status in ChangedLocally)
            {
                foreach (var dbo in (await repository.GetAllWithCloudStatus(status)).Where(d => d.Owner == owner))
                {
                    await post(dbo);
                    // A row is marked synced only after its post succeeds, so a row whose post
                    // failed is sent again next time.
                    await repository.MarkSynced(id(dbo));
                }
            }
        }

        private async Task TrySynchronizeAsync(string what, Func<Guid, Task> synchronize)
        {
            if (!App.UserIsLoggedIn)
                return;
            try
            {
                await synchronize(_appSettings.LastUserId);
            }
            catch (Exception exception)
            {
                Log.Error($"Synchronizing {what} failed", exception, "SYNC01");
            }
        }
    }
}
