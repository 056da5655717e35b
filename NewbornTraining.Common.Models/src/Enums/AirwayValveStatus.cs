/*
 * Airway valve state; numbering starts at 1, so default 0 is undefined.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum AirwayValveStatus
    {
        Closed = 1,
        Open = 2
    }
}
