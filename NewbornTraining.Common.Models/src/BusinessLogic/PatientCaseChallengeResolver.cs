/*
 * Maps a patient case to the manikin's heart-rate and lung-compliance settings, using Randomness
 * for the Random case. Challenge first turns Random into a concrete case with
 * GetActualPatientCase, then derives both settings from that one case. Calling the two level
 * methods directly with Random instead draws each setting on its own.
 */
using System;
using System.Collections.Generic;
using NewbornTraining.Common.Models.Enums;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class PatientCaseChallengeResolver
    {
        /// <summary>
        /// Cases offered for selection: Random is included, NotSelected is not.
        /// </summary>
        public static readonly List<PatientCase> AllPatientCases = new List<PatientCase>
        {
            PatientCase.Normal,
            PatientCase.LowHeartRate,
            PatientCase.StiffLungs,
            PatientCase.LowHeartRateAndStiffLungs,
            PatientCase.Random
        };

        public static HeartRateMode GetHeartRateLevel(PatientCase patientCase)
        {
            switch (patientCase)
            {
                // This draw is separate from any draw in GetLungComplianceLevel.
                case PatientCase.Random:
                    return Randomness.PickRandomOption(HeartRateMode.Normal, HeartRateMode.Low);
                case PatientCase.Normal:
                case PatientCase.StiffLungs:
                    return HeartRateMode.Normal;
                case PatientCase.LowHeartRate:
                case PatientCase.LowHeartRateAndStiffLungs:
                    return HeartRateMode.Low;
                // NotSelected and any value not listed fall back to Normal.
                default:
                    return HeartRateMode.Normal;
            }
        }

        public static LungComplianceMode GetLungComplianceLevel(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Random:
                    return Randomness.PickRandomOption(LungComplianceMode.Normal, LungComplianceMode.Stiff);
                case PatientCase.Normal:
                case PatientCase.LowHeartRate:
                    return LungComplianceMode.Normal;
                case PatientCase.StiffLungs:
                case PatientCase.LowHeartRateAndStiffLungs:
                    return LungComplianceMode.Stiff;
                default:
                    return LungComplianceMode.Normal;
            }
        }

        public static PatientCase GetActualPatientCase(PatientCase selectedPatientCase)
        {
            if (selectedPatientCase != PatientCase.Random)
            {
                return selectedPatientCase;
            }
            // Uniform pick among the four concrete cases, so the result is never Random or
            // NotSelected.
            return Randomness.PickRandomOption(PatientCase.Normal, PatientCase.LowHeartRate, PatientCase.StiffLungs, PatientCase.LowHeartRateAndStiffLungs);
        }
    }
}
