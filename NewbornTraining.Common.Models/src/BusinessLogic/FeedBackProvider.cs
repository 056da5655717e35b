/*
 * Turns a ventilation session summary into one feedback hint, and decides whether moving from one
 * hint to another counts as progress. GetVentilationFeedback runs a fixed sequence of checks.
 * IsImprovement compares hints by their numeric Feedback values.
 */
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;

namespace NewbornTraining.Common.Models.BusinessLogic
{
    public static class FeedBackProvider
    {
        /// <summary>
        /// The first check that trips wins, in the same order as the ascending Feedback values that
        /// IsImprovement compares. For example, 7 head-tilt failures with a rate of 80 return
        /// ForgotHeadTilt, not VentilationRateTooHigh.
        /// </summary>
        public static Feedback GetVentilationFeedback(VentilationTrainingSummary summary)
        {
            if (summary.NumberOfVentilationAttemptsWithHeadTiltFail > 6)
            {
                return Feedback.ForgotHeadTilt;
            }
            if (summary.NumberOfTooLowPressureVentilationsFirstPhase > 5)
            {
                return Feedback.OpeningVentilationsSufficientPressure;
            }
            // RatioOfVentilationTime is nullable, and null < 80 evaluates to false, so a missing
            // value skips this check.
            if (summary.RatioOfVentilationTime < 80)
            {
                return Feedback.NotEnoughVentilationTime;
            }
            if (summary.RatioOfVentilationsWithTooLowPressure > 20)
            {
                return Feedback.MaskLeakage;
            }
            if (summary.NumberOfTooHighPressureVentilationsSecondPhase > 5)
            {
                return Feedback.PopOffBlocked;
            }
            if (summary.VentilationRate > 60)
            {
                return Feedback.VentilationRateTooHigh;
            }
            if (summary.VentilationRate < 30)
            {
                return Feedback.VentilationRateTooLow;
            }

            return Feedback.Ok;
        }

        /// <summary>
        /// True only when the current value is higher and the pair is not the two rate hints. For
        /// example, ForgotHeadTilt (1) to MaskLeakage (4) is true, while VentilationRateTooHigh (6)
        /// to VentilationRateTooLow (7) is false.
        /// </summary>
        public static bool IsImprovement(Feedback previousHint, Feedback currentHint)
        {
            if (currentHint == previousHint)
            {
                return false;
            }

            // The higher the better
            if (previousHint > currentHint)
            {
                return false;
            }

            // No improvements when going between rates too low and too high, because both are bad
            if (IsRateFeedback(previousHint) && IsRateFeedback(currentHint))
            {
                return false;
            }

            return true;
        }

        private static bool IsRateFeedback(Feedback feedback)
        {
            return feedback == Feedback.VentilationRateTooHigh || feedback == Feedback.VentilationRateTooLow;
        }
    }
}
