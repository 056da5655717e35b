/*
 * Settable implementation of IStorageStatus. A new instance has CloudStatus NotPosted, Owner
 * Guid.Empty, Inserted at DateTimeOffset's default value, and every other time null.
 */
using System;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Interfaces;

namespace NewbornTraining.Common.Models.StorageAndSync
{
    public class StorageStatus : IStorageStatus
    {
        public Guid Owner { get; set; }
        public DateTimeOffset Inserted { get; set; }
        public DateTimeOffset? Updated { get; set; }
        public DateTimeOffset? Synced { get; set; }
        public DateTimeOffset? Disabled { get; set; }
        public CloudStatus CloudStatus { get; set; }
    }
}
