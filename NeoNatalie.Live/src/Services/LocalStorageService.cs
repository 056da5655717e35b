/*
 * Exposes the learner, scenario and session repositories together for whole-store operations.
 * AssignOwner hands every record owned by the guest user id over to a new owner, one repository
 * after another. Each call is awaited in turn, so if a later call throws, the earlier repositories
 * have already been changed. ClearLocalStorage deletes every record in all three repositories with
 * an always-true predicate.
 */
using System;
using System.Threading.Tasks;
using NeoNatalie.Live.Storage.Local;

namespace NeoNatalie.Live.Services
{
    public class LocalStorageService
    {
        public readonly LearnerRepository Learners;
        public readonly ScenarioDescriptionRepository Scenarios;
        public readonly SessionRepository Sessions;

        private readonly AppSettings _appSettings;

        public LocalStorageService(LearnerRepository learnerRepository, ScenarioDescriptionRepository scenarioDescriptionRepository, SessionRepository sessionRepository, AppSettings appSettings)
            => (Learners, Scenarios, Sessions, _appSettings) = (learnerRepository, scenarioDescriptionRepository, sessionRepository, appSettings);

        public async Task AssignOwner(Guid newOwner)
        {
            var guestId = _appSettings.GuestUserId;
            await Learners.OverrideOwner(guestId, newOwner);
            await Scenarios.OverrideOwner(guestId, newOwner);
            await Sessions.OverrideOwner(guestId, newOwner);
        }

        public async Task<bool> ClearLocalStorage()
        {
            await Learners.RemoveWhere(i => true);
            await Scenarios.RemoveWhere(i => true);
            await Sessions.RemoveWhere(i => true);
            // Returns true only after all three removals complete, because exceptions from them
            // propagate instead.
            return true;
        }
    }
}
