/*
 * Heart rate setting; PatientCaseChallengeResolver never returns FixedHeartRate160.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum HeartRateMode
    {
        Low = 1,
        Normal = 2,
        FixedHeartRate160 = 3
    }
}
