/*
 * Derives timing values from the manikin firmware version and from the patient case.
 */
using System;
using NewbornTraining.Common.Models.Enums;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class Timing
    {
        /// <summary>
        /// Strictly newer firmware gets 20, otherwise 10. A three-part Version(0, 1, 12) has
        /// Revision -1, so it ranks below the constant (0, 1, 12, 0) and gets 10.
        /// </summary>
        public static int GetSampleIntervalByFirmwareVersion(Version manikinFirmware)
        {
            var isNewBatteryFirmware = manikinFirmware > NewbornTrainingConstants.LastVersionWith10MillisecondsBetweenSamples;
            return isNewBatteryFirmware
                ? 20
                : 10;
        }

        /// <summary>
        /// LowHeartRateAndStiffLungs, Random and NotSelected all fall to 179.
        /// </summary>
        public static int TimeOutAfterByCase(PatientCase patientCase)
        {
            switch (patientCase)
            {
                case PatientCase.Normal:
                    return 119;
                case PatientCase.LowHeartRate:
                    return 139;
                case PatientCase.StiffLungs:
                    return 159;
                default:
                    return 179;
            }
        }
    }
}
