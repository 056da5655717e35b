/*
 * Contract for a learner record: an id, a name, and one nullable last-training time for each
 * level, for random mode and for training without a manikin.
 */
using System;

namespace NewbornTraining.Common.Models.Interfaces
{
    public interface ILearner
    {
        Guid LearnerId { get; set; }
        string Name { get; set; }
        DateTime? LastTrainingLevelOne { get; set; }
        DateTime? LastTrainingLevelTwo { get; set; }
        DateTime? LastTrainingLevelThree { get; set; }
        DateTime? LastTrainingLevelFour { get; set; }
        DateTime? LastTrainingLevelRandom { get; set; }
        DateTime? LastTrainingWithoutManikin { get; set; }
    }
}
