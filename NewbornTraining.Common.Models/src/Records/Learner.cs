/*
 * Settable learner record implementing ILearner, plus an Owner id that the interface lacks.
 * LearnerId starts as Guid.Empty, and every last-training time starts null until assigned.
 */
using System;
using NewbornTraining.Common.Models.Interfaces;

namespace NewbornTraining.Common.Models.Records
{
    public class Learner : ILearner
    {
        public Guid LearnerId { get; set; }
        public Guid Owner { get; set; }
        public string Name { get; set; }
        public DateTime? LastTrainingLevelOne { get; set; }
        public DateTime? LastTrainingLevelTwo { get; set; }
        public DateTime? LastTrainingLevelThree { get; set; }
        public DateTime? LastTrainingLevelFour { get; set; }
        public DateTime? LastTrainingLevelRandom { get; set; }
        public DateTime? LastTrainingWithoutManikin { get; set; }
    }
}
