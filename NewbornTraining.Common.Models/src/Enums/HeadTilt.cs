/*
 * Head position of an airway sample; starts at 1, so 0 is undefined.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum HeadTilt
    {
        NoHeadTilt = 1,
        HeadTilt = 2
    }
}
