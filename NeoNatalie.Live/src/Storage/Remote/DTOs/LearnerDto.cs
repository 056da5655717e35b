using System;
using NewbornTraining.Common.Models.Records;

namespace NeoNatalie.Live.Storage.Remote.DTOs
{
    /// <summary>
    /// A learner as the training web API sends it: the learner plus the time it was disabled, which
    /// MappingService maps onto the stored row's Disabled.
    /// </summary>
    public class LearnerDto : Learner
    {
        public DateTimeOffset? DisabledTime { get; set; }
    }
}
