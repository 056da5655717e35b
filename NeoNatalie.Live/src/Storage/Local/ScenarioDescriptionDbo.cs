/*
 * SQLite row for the ScenarioDescriptions table, keyed by UserScenarioId, holding a title and text
 * plus StorageStatus fields.
 */
using NewbornTraining.Common.Models.Interfaces;
using NewbornTraining.Common.Models.StorageAndSync;
using SQLite;
using System;

namespace NeoNatalie.Live.Storage.Local
{
    [Table("ScenarioDescriptions")]
    public class ScenarioDescriptionDbo : StorageStatus, IScenarioDescription
    {
        [PrimaryKey]
        public Guid UserScenarioId { get; set; }

        public string Title { get; set; }

        public string Text { get; set; }
    }
}
