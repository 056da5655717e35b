/*
 * Computed results of a ventilation session; FeedBackProvider reads several of them against fixed
 * thresholds to choose a hint.
 */
namespace NewbornTraining.Common.Models.Records
{
    public class VentilationTrainingSummary
    {
        public int TotalTimeUsedInSession { get; set; }
        public int? VentilationTime { get; set; }
        public int NumberOfVentilationAttempts { get; set; }
        public int NumberOfValidVentilations { get; set; }
        public int PercentOfValidVentilations { get; set; }
        /// <summary>
        /// FeedBackProvider reports values above 60 or below 30 as rate problems.
        /// </summary>
        public int VentilationRate { get; set; }
        public int NumberOfTooLowPressureVentilationsFirstPhase { get; set; }
        public int NumberOfTooHighPressureVentilationsSecondPhase { get; set; }
        public int NumberOfTooLowPressureVentilationsSecondPhase { get; set; }
        public int RatioOfVentilationsWithTooLowPressure { get; set; }
        public int NumberOfVentilationAttemptsWithHeadTiltFail { get; set; }
        public int RatioOfVentilationAttemptsWithoutHeadTilt { get; set; }
        /// <summary>
        /// Nullable; when it is null, FeedBackProvider's ventilation-time check does not trigger.
        /// </summary>
        public int? RatioOfVentilationTime { get; set; }
        public bool? SessionTimedOut { get; set; }
    }
}
