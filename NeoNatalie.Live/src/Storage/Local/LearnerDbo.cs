/*
 * SQLite row for the Learners table, keyed by LearnerId, holding a learner's name and a nullable
 * last-training time for each level, for random level and for training without a manikin. Owner
 * and CloudStatus come from StorageStatus.
 */
using NewbornTraining.Common.Models.Interfaces;
using NewbornTraining.Common.Models.StorageAndSync;
using SQLite;
using System;

namespace NeoNatalie.Live.Storage.Local
{
    [Table("Learners")]
    public class LearnerDbo : StorageStatus, ILearner
    {
        [PrimaryKey]
        public Guid LearnerId { get; set; }

        public string Name { get; set; }

        public DateTime? LastTrainingLevelOne { get; set; }

        public DateTime? LastTrainingLevelTwo { get; set; }

        public DateTime? LastTrainingLevelThree { get; set; }

        public DateTime? LastTrainingLevelFour { get; set; }

        public DateTime? LastTrainingLevelRandom { get; set; }

        public DateTime? LastTrainingWithoutManikin { get; set; }
    }
}
