using System;

namespace NewbornTraining.Common
{
    public static class NewbornTrainingConstants
    {
        /// <summary>
        /// Old firmware sends pressures scaled by this factor; ManikinDataReceiver scales them down
        /// by it and stores the factor used with each session.
        /// </summary>
        public const int VentilationPressureScaleDownFactor_OldFirmware = 1000;
        /// <summary>
        /// Timing compares firmware against this: only versions strictly greater get 20 ms between
        /// samples, so this version itself still gets 10 ms.
        /// </summary>
        public static readonly Version LastVersionWith10MillisecondsBetweenSamples = new Version(0, 1, 12, 00);
    }
}
