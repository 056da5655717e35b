/*
 * Pins down how a ventilation training summary is turned into a single feedback hint. Each rule
 * has a threshold, and the rules are checked in a fixed order, with the first failing rule
 * deciding the hint. IsImprovement compares two hints by that same order. Good() builds a summary
 * that sits exactly on every passing edge, and each check copies it and moves one field.
 */
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using Xunit;

namespace NeoNatalie.Tests.Models
{
    public class FeedbackRulesTests
    {
        /// <summary>
        /// Every value sits at its passing edge: 6 head-tilt fails, 5 low-pressure opening
        /// ventilations, a ventilation-time ratio of 80, a low-pressure ratio of 20, 5
        /// high-pressure ventilations and a rate of 60. Returning a new instance on each call keeps
        /// one check's edits out of the next.
        /// </summary>
        private static VentilationTrainingSummary Good() => new VentilationTrainingSummary
        {
            NumberOfVentilationAttemptsWithHeadTiltFail = 6,
            NumberOfTooLowPressureVentilationsFirstPhase = 5,
            RatioOfVentilationTime = 80,
            RatioOfVentilationsWithTooLowPressure = 20,
            NumberOfTooHighPressureVentilationsSecondPhase = 5,
            VentilationRate = 60
        };

        [Fact]
        public void Each_threshold_edge_is_still_ok_and_one_past_it_gives_its_hint()
        {
            Assert.Equal(Feedback.Ok, FeedBackProvider.GetVentilationFeedback(Good()));
            // A rate of 30 is the lower passing edge, just as 60 is the upper one.
            var slow = Good(); slow.VentilationRate = 30;
            Assert.Equal(Feedback.Ok, FeedBackProvider.GetVentilationFeedback(slow));
            // A null ventilation-time ratio does not trigger NotEnoughVentilationTime; the result
            // is still Ok.
            var noTime = Good(); noTime.RatioOfVentilationTime = null;
            Assert.Equal(Feedback.Ok, FeedBackProvider.GetVentilationFeedback(noTime));

            // Each case below pushes one field one step past its edge. Reassigning s from a fresh
            // Good() ensures that only that field differs.
            var s = Good(); s.NumberOfVentilationAttemptsWithHeadTiltFail = 7;
            Assert.Equal(Feedback.ForgotHeadTilt, FeedBackProvider.GetVentilationFeedback(s));
            s = Good(); s.NumberOfTooLowPressureVentilationsFirstPhase = 6;
            Assert.Equal(Feedback.OpeningVentilationsSufficientPressure, FeedBackProvider.GetVentilationFeedback(s));
            s = Good(); s.RatioOfVentilationTime = 79;
            Assert.Equal(Feedback.NotEnoughVentilationTime, FeedBackProvider.GetVentilationFeedback(s));
            s = Good(); s.RatioOfVentilationsWithTooLowPressure = 21;
            Assert.Equal(Feedback.MaskLeakage, FeedBackProvider.GetVentilationFeedback(s));
            s = Good(); s.NumberOfTooHighPressureVentilationsSecondPhase = 6;
            Assert.Equal(Feedback.PopOffBlocked, FeedBackProvider.GetVentilationFeedback(s));
            // The rate rule gives two different hints: 61 reports too high and 29 reports too low.
            s = Good(); s.VentilationRate = 61;
            Assert.Equal(Feedback.VentilationRateTooHigh, FeedBackProvider.GetVentilationFeedback(s));
            s = Good(); s.VentilationRate = 29;
            Assert.Equal(Feedback.VentilationRateTooLow, FeedBackProvider.GetVentilationFeedback(s));
        }

        [Fact]
        public void The_first_failing_rule_wins()
        {
            // Every rule fails here. Clearing the winning failure one at a time walks down the
            // rule order: head tilt, opening pressure, ventilation time, mask leakage, then
            // pop-off.
            var all = new VentilationTrainingSummary
            {
                NumberOfVentilationAttemptsWithHeadTiltFail = 7,
                NumberOfTooLowPressureVentilationsFirstPhase = 6,
                RatioOfVentilationTime = 10,
                RatioOfVentilationsWithTooLowPressure = 90,
                NumberOfTooHighPressureVentilationsSecondPhase = 9,
                VentilationRate = 100
            };
            Assert.Equal(Feedback.ForgotHeadTilt, FeedBackProvider.GetVentilationFeedback(all));
            all.NumberOfVentilationAttemptsWithHeadTiltFail = 0;
            Assert.Equal(Feedback.OpeningVentilationsSufficientPressure, FeedBackProvider.GetVentilationFeedback(all));
            all.NumberOfTooLowPressureVentilationsFirstPhase = 0;
            Assert.Equal(Feedback.NotEnoughVentilationTime, FeedBackProvider.GetVentilationFeedback(all));
            all.RatioOfVentilationTime = 100;
            Assert.Equal(Feedback.MaskLeakage, FeedBackProvider.GetVentilationFeedback(all));
            all.RatioOfVentilationsWithTooLowPressure = 0;
            // The rate of 100 still fails, yet PopOffBlocked wins because the high-pressure rule
            // is checked before the rate rule.
            Assert.Equal(Feedback.PopOffBlocked, FeedBackProvider.GetVentilationFeedback(all));
        }

        [Fact]
        public void Improvement_means_a_later_hint_but_never_rate_to_rate()
        {
            // An improvement means the new hint comes later in the rule order, as when
            // ForgotHeadTilt goes to Ok or PopOffBlocked goes to a rate hint. Keeping the same
            // hint, moving away from Ok, or switching between the two rate hints does not count as
            // an improvement.
            Assert.True(FeedBackProvider.IsImprovement(Feedback.ForgotHeadTilt, Feedback.Ok));
            Assert.True(FeedBackProvider.IsImprovement(Feedback.PopOffBlocked, Feedback.VentilationRateTooHigh));
            Assert.False(FeedBackProvider.IsImprovement(Feedback.Ok, Feedback.Ok));
            Assert.False(FeedBackProvider.IsImprovement(Feedback.Ok, Feedback.MaskLeakage));
            Assert.False(FeedBackProvider.IsImprovement(Feedback.VentilationRateTooHigh, Feedback.VentilationRateTooLow));
        }
    }
}
