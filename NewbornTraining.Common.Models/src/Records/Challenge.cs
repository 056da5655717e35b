/*
 * Holds the patient case a learner chose, plus the concrete case and manikin settings derived from
 * it. All four properties are get-only, so a challenge cannot change after construction.
 */
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.StorageAndSync;
using Newtonsoft.Json;

namespace NewbornTraining.Common.Models.Records
{
    public class Challenge
    {
        /// <summary>
        /// Json.NET restores a saved challenge through this constructor, so a stored Random
        /// selection keeps its earlier draw instead of drawing again.
        /// </summary>
        [JsonConstructor]
        public Challenge(PatientCase selectedPatientCase, PatientCase actualPatientCase, HeartRateMode heartRateMode, LungComplianceMode lungComplianceMode)
        {
            SelectedPatientCase = selectedPatientCase;
            ActualPatientCase = actualPatientCase;
            HeartRateMode = heartRateMode;
            LungComplianceMode = lungComplianceMode;
        }

        /// <summary>
        /// Resolves Random to a concrete case first, then derives both settings from
        /// ActualPatientCase so they match it. For example, Random may yield StiffLungs, giving
        /// Normal heart rate and Stiff lungs.
        /// </summary>
        public Challenge(PatientCase selectedPatientCase)
        {
            SelectedPatientCase = selectedPatientCase;
            ActualPatientCase = PatientCaseChallengeResolver.GetActualPatientCase(selectedPatientCase);
            HeartRateMode = PatientCaseChallengeResolver.GetHeartRateLevel(ActualPatientCase);
            LungComplianceMode = PatientCaseChallengeResolver.GetLungComplianceLevel(ActualPatientCase);
        }

        public PatientCase SelectedPatientCase { get; }
        public PatientCase ActualPatientCase { get; }
        public HeartRateMode HeartRateMode { get; }
        public LungComplianceMode LungComplianceMode { get; }
    }
}
