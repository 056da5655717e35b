/*
 * Contract for the sync bookkeeping of a stored record: its owner, cloud state, and insert,
 * update, sync and disable times. All the times except Inserted are nullable.
 */
using System;
using NewbornTraining.Common.Models.Enums;

namespace NewbornTraining.Common.Models.Interfaces
{
    public interface IStorageStatus
    {
        Guid Owner { get; set; }
        CloudStatus CloudStatus { get; set; }
        DateTimeOffset Inserted { get; set; }
        DateTimeOffset? Updated { get; set; }
        DateTimeOffset? Synced { get; set; }
        DateTimeOffset? Disabled { get; set; }
    }
}
