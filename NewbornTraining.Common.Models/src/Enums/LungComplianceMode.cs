/*
 * Lung stiffness setting chosen per patient case by PatientCaseChallengeResolver.
 */
namespace NewbornTraining.Common.Models.Enums
{
    public enum LungComplianceMode
    {
        Normal = 1,
        Stiff = 2
    }
}
