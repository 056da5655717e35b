/*
 * Case a learner picks; NotSelected is the default 0, and Random resolves to one of cases 1 to 4.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum PatientCase
    {
        NotSelected = 0,
        Normal = 1,
        LowHeartRate = 2,
        StiffLungs = 3,
        LowHeartRateAndStiffLungs = 4,
        Random = 5
    }
}
