/*
 * Merged head-tilt and valve state, used to color and annotate plots.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum CombinedAirwayStatus
    {
        NoHeadTilt,
        ClosedAirway,
        OpenAirway
    }
}
