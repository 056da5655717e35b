/*
 * Maps stored scenario description rows to CustomScenarioDescription objects and looks up the ones
 * belonging to a given owner.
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
    public class ScenarioDescriptionRepository : GenericRepository<CustomScenarioDescription, ScenarioDescriptionDbo>
    {
        public ScenarioDescriptionRepository(AppSettings appSettings, MappingService mappingService) : base(appSettings, mappingService)
        {
        }

        protected override Guid GetId(CustomScenarioDescription scenario)
        {
            return scenario.UserScenarioId;
        }

        public async Task<List<CustomScenarioDescription>> GetRelevantScenariosForOwner(Guid owner)
        {
            // Rows with CloudStatus Disabled are left out, so only the owner's active scenarios
            // are returned.
            return (await GetAllWhere(l => l.Owner == owner && l.CloudStatus != CloudStatus.Disabled)).Select(FromDbo).ToList();
        }
    }
}
