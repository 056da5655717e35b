/*
 * Adds learner queries to the generic repository, mapping LearnerDbo rows back to Learner objects.
 * Per-owner queries leave out rows whose CloudStatus is Disabled. Saving refuses a learner whose
 * name, compared case-insensitively, is already used by another learner of the current user.
 */
using AutoMapper;
using NeoNatalie.Live.Services;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using NewbornTraining.Common.Models.StorageAndSync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Storage.Local
{
    public class LearnerRepository : GenericRepository<Learner, LearnerDbo>
    {
        public LearnerRepository(AppSettings appSettings, MappingService mappingService) : base(appSettings, mappingService)
        {
        }

        protected override Guid GetId(Learner learner)
        {
            return learner.LearnerId;
        }

        public async Task<List<Learner>> GetAllLearnersWithIds(IEnumerable<Guid> participants)
        {
            // An empty participants collection yields an empty list.
            return (await GetAllWhere(r => participants.Contains(r.LearnerId))).Select(FromDbo).ToList();
        }

        public async Task<List<Learner>> GetAllLearnersForOwner(Guid owner)
        {
            return (await GetAllWhere(l => l.Owner == owner && l.CloudStatus != CloudStatus.Disabled)).Select(FromDbo).ToList();
        }

        /// <summary>
        /// The owner comes from AppSettings.LastUserId, which falls back to the guest id; on a
        /// clash it returns false without writing, otherwise it returns Save's result.
        /// </summary>
        public async Task<bool> SaveLearner(Learner learner)
        {
            //Do not store or update learner if there is already a learner with same name
            bool otherLearnerWithSameNameExists = await OtherLearnerWithSameNameExists(AppSettings.LastUserId, learner.LearnerId, learner.Name);
            if (otherLearnerWithSameNameExists)
            {
                return false;
            }

            return await Save(learner);
        }

        public async Task<bool> OtherLearnerWithSameNameExists(Guid owner, Guid learner, string name)
        {
            // The learner's own row is excluded, so re-saving under an unchanged name is not a
            // clash; the names are compared in memory after the query.
            return (await GetAllWhere(l => l.Owner == owner && l.LearnerId != learner && l.CloudStatus != CloudStatus.Disabled)).Any(l => NameEqual(l.Name, name));
        }

        private bool NameEqual(string name1, string name2)
        {
            // A null name equals an empty one; otherwise "abc" and "ABC" count as the same name.
            if (string.IsNullOrEmpty(name1))
            {
                return string.IsNullOrEmpty(name2);
            }

            return string.Equals(name1, name2, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
