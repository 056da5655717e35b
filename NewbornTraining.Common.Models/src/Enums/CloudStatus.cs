/*
 * Sync state of a stored record; NotPosted is the default 0.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum CloudStatus
    {
        NotPosted,
        Synced,
        UpdatedLocally,
        Disabled
    }
}
