/*
 * Keeps the current user's learners in local storage and tracks which of them take part in the
 * present training run. Learner lists and name checks are scoped to AppSettings.LastUserId, and
 * every read and write goes through the learner repository. SelectParticipants fills Participants,
 * and the names, count, header, last-trained date and completion stamping all work from that list.
 * Until it has run, LastTrained gives null and the header reports that no learners are selected,
 * while ParticipantsCompletedTrainingAsync expects the list to be set.
 */
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Storage.Local;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Services
{
    public class LearnerService
    {
        private readonly AppSettings _appSettings;
        private readonly LearnerRepository _learnersRepository;

        public LearnerService(LearnerRepository learnerRepository, AppSettings appSettings)
        {
            (_learnersRepository, _appSettings) = (learnerRepository, appSettings);
        }

        /// <summary>
        /// Creates a guest learner only when the owner has no learners at all, so after the first
        /// call this does nothing. For example, an owner with zero learners gets one learner named
        /// with the localized guest text and a fresh id.
        /// </summary>
        public async Task AddDefaultLearnerIfNeeded(Guid ownerId)
        {
            if ((await _learnersRepository.GetAllLearnersForOwner(ownerId)).Any())
                return;

            var guestLearner = new Learner
            {
                Name = AppResources.Guest,
                LearnerId = Guid.NewGuid(),
                Owner = ownerId
            };
            await _learnersRepository.SaveLearner(guestLearner);
        }

        public Task<List<Learner>> GetAllLearnersForCurrentUser()
            => _learnersRepository.GetAllLearnersForOwner(_appSettings.LastUserId);

        /// <summary>
        /// Returns the inverse of the repository's check for another learner with this name under
        /// the current user. The learner's own id is passed along with the proposed name.
        /// </summary>
        public async Task<bool> IsValidName(Learner learner, string newName)
            => !await _learnersRepository.OtherLearnerWithSameNameExists(_appSettings.LastUserId, learner.LearnerId, newName);

        public Task SaveLearner(Learner learner)
            => _learnersRepository.SaveLearner(learner);

        public List<Learner> Participants { get; private set; }
        /// <summary>
        /// A null list gives "?", and an empty list gives an empty string. For example, learners
        /// named A and B give "A, B".
        /// </summary>
        public static string GetNames(IEnumerable<Learner> participants)
        {
            return participants == null
                ? "?"
                : string.Join(", ", participants.Select(l => l.Name));
        }
        public string ParticipantNames => GetNames(Participants);

        /// <summary>
        /// Counts zero while no participants have been selected.
        /// </summary>
        public int NumberOfParticipants => Participants?.Count ?? 0;
        public bool IsSingleParticipant => NumberOfParticipants == 1;

        public async Task SelectParticipants(IEnumerable<Guid> participantIds)
            => Participants = await _learnersRepository.GetAllLearnersWithIds(participantIds);

        /// <summary>
        /// Returns a date only for exactly one participant. No selection, or two or more
        /// participants, gives null.
        /// </summary>
        public DateTime? LastTrained(PatientCase patientCase)
        {
            if (!IsSingleParticipant)
            {
                return null;
            }

            var learner = Participants.First();

            // PatientCase.NotSelected has no per-learner date and falls into the throwing branch here.
            return patientCase switch
            {
                PatientCase.Random => learner.LastTrainingLevelRandom,
                PatientCase.Normal => learner.LastTrainingLevelOne,
                PatientCase.LowHeartRate => learner.LastTrainingLevelTwo,
                PatientCase.StiffLungs => learner.LastTrainingLevelThree,
                PatientCase.LowHeartRateAndStiffLungs => learner.LastTrainingLevelFour,
                _ => throw new ArgumentOutOfRangeException(nameof(patientCase), patientCase, null)
            };
        }

        /// <summary>
        /// All participants get the same completion time, read once before the loop. Each learner
        /// is saved right after its field is set. Because patientCase does not change within the
        /// loop, an unknown value throws on the first learner, before any save.
        /// </summary>
        public async Task ParticipantsCompletedTrainingAsync(PatientCase patientCase)
        {
            var completedAt = TimeService.Time;

            foreach (var learner in Participants)
            {
                switch (patientCase)
                {
                    case PatientCase.Random:
                        learner.LastTrainingLevelRandom = completedAt;
                        break;
                    case PatientCase.Normal:
                        learner.LastTrainingLevelOne = completedAt;
                        break;
                    case PatientCase.LowHeartRate:
                        learner.LastTrainingLevelTwo = completedAt;
                        break;
                    case PatientCase.StiffLungs:
                        learner.LastTrainingLevelThree = completedAt;
                        break;
                    case PatientCase.LowHeartRateAndStiffLungs:
                        learner.LastTrainingLevelFour = completedAt;
                        break;
                    // NotSelected is accepted but stamps no level; the learner is still saved unchanged.
                    case PatientCase.NotSelected:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(patientCase), patientCase, null);
                }

                await _learnersRepository.SaveLearner(learner);
            }
        }

        /// <summary>
        /// The plural header is chosen when Count is greater than one. Either template receives the
        /// joined names, for example "A, B" for two learners.
        /// </summary>
        public string GetLearnersHeader()
        {
            if (Participants == null || !Participants.Any())
                return AppResources.NoLearnersSelected;

            return string.Format(
                Participants.Count > 1
                    ? AppResources.LearnerHeaderPlural
                    : AppResources.LearnerHeaderSingular, ParticipantNames);
        }

        /// <summary>
        /// Disables by id through the repository.
        /// </summary>
        public async Task Disable(Learner learner)
        {
            await _learnersRepository.Disable(learner.LearnerId);
        }

        /// <summary>
        /// Whether the learner can be disabled is decided entirely by the repository.
        /// </summary>
        public async Task<bool> CanDisable(Learner learner)
        {
            return await _learnersRepository.CanDisable(learner.LearnerId);
        }
    }
}
