/*
 * Checks rules in the shared model code. A challenge resolves Random into a concrete case and
 * takes its heart-rate and lung modes from that case, sample intervals follow the firmware
 * version, and timeouts follow the case. It also checks plot tick spacing and airway-status
 * colors, and the correction that moves an early first airway timestamp to zero. Each test calls
 * constructors or static helpers directly, and no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using NewbornTraining.Common;
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using OxyPlot;
using Xunit;

namespace NeoNatalie.Tests.Models
{
    public class ChallengeAndChartRulesTests
    {
        [Fact]
        public void Random_plays_a_real_case_and_the_modes_follow_the_case_played()
        {
            var played = new HashSet<PatientCase>();
            // With 200 draws, every one of the four concrete cases should appear at least once,
            // which the count check after the loop requires.
            for (int i = 0; i < 200; i++)
            {
                var challenge = new Challenge(PatientCase.Random);
                Assert.Equal(PatientCase.Random, challenge.SelectedPatientCase);
                Assert.NotEqual(PatientCase.Random, challenge.ActualPatientCase);
                Assert.NotEqual(PatientCase.NotSelected, challenge.ActualPatientCase);
                // The modes come from ActualPatientCase, not from the selected Random, so they
                // must equal what the resolver gives for the drawn case.
                Assert.Equal(PatientCaseChallengeResolver.GetHeartRateLevel(challenge.ActualPatientCase), challenge.HeartRateMode);
                Assert.Equal(PatientCaseChallengeResolver.GetLungComplianceLevel(challenge.ActualPatientCase), challenge.LungComplianceMode);
                played.Add(challenge.ActualPatientCase);
            }
            // Random resolves to exactly four distinct concrete cases across the draws, and never
            // to Random or NotSelected.
            Assert.Equal(4, played.Count);

            var stiff = new Challenge(PatientCase.LowHeartRateAndStiffLungs);
            Assert.Equal((HeartRateMode.Low, LungComplianceMode.Stiff), (stiff.HeartRateMode, stiff.LungComplianceMode));
            var stiffOnly = new Challenge(PatientCase.StiffLungs);
            Assert.Equal((HeartRateMode.Normal, LungComplianceMode.Stiff), (stiffOnly.HeartRateMode, stiffOnly.LungComplianceMode));
            var normal = new Challenge(PatientCase.Normal);
            Assert.Equal((HeartRateMode.Normal, LungComplianceMode.Normal), (normal.HeartRateMode, normal.LungComplianceMode));
        }

        [Fact]
        public void Timing_follows_firmware_and_case()
        {
            Assert.Equal(10, Timing.GetSampleIntervalByFirmwareVersion(NewbornTrainingConstants.LastVersionWith10MillisecondsBetweenSamples));
            Assert.Equal(20, Timing.GetSampleIntervalByFirmwareVersion(new Version(0, 1, 12, 1)));
            Assert.Equal(119, Timing.TimeOutAfterByCase(PatientCase.Normal));
            Assert.Equal(159, Timing.TimeOutAfterByCase(PatientCase.StiffLungs));
            Assert.Equal(179, Timing.TimeOutAfterByCase(PatientCase.Random));
        }

        [Fact]
        public void Plot_ticks_and_airway_bands()
        {
            // Tick spacing grows with duration: 90 s gives 10 and 300 s still gives 30, but 301 s
            // jumps to 60, so 300 s is the inclusive top of the 30 band.
            Assert.Equal(10, Plotting.GetTickInterval(TimeSpan.FromSeconds(90)));
            Assert.Equal(30, Plotting.GetTickInterval(TimeSpan.FromSeconds(300)));
            Assert.Equal(60, Plotting.GetTickInterval(TimeSpan.FromSeconds(301)));
            Assert.Equal(OxyColors.Transparent, Plotting.GetColorForAirwayStatus(CombinedAirwayStatus.OpenAirway));
            Assert.NotEqual(Plotting.GetColorForAirwayStatus(CombinedAirwayStatus.NoHeadTilt), Plotting.GetColorForAirwayStatus(CombinedAirwayStatus.ClosedAirway));
            Assert.True(Plotting.ShouldAnnotate(CombinedAirwayStatus.ClosedAirway));
            Assert.False(Plotting.ShouldAnnotate(CombinedAirwayStatus.OpenAirway));
            // Casting 9 to CombinedAirwayStatus makes ShouldAnnotate throw
            // ArgumentOutOfRangeException instead of returning a bool.
            Assert.Throws<ArgumentOutOfRangeException>(() => Plotting.ShouldAnnotate((CombinedAirwayStatus)9));
        }

        [Fact]
        public void Only_an_early_first_airway_sample_moves_to_zero()
        {
            var summary = new SessionSummary();
            // Running the correction on a summary with no airway samples must not throw.
            RawDataCorrections.CorrectFirstAirwaySampleDelay(summary);
            summary.AirwaySamples.Add(new AirwayStatusSample { TimeStamp = 1999 });
            summary.AirwaySamples.Add(new AirwayStatusSample { TimeStamp = 1500 });
            // Only the first sample changes: 1999 becomes 0, while the second stays 1500 even
            // though it is smaller.
            RawDataCorrections.CorrectFirstAirwaySampleDelay(summary);
            Assert.Equal(new[] { 0, 1500 }, summary.AirwaySamples.ConvertAll(s => s.TimeStamp));
            var late = new SessionSummary();
            late.AirwaySamples.Add(new AirwayStatusSample { TimeStamp = 2000 });
            // A first timestamp of 2000 is left as it is, so the cutoff lies between 1999 and
            // 2000.
            RawDataCorrections.CorrectFirstAirwaySampleDelay(late);
            Assert.Equal(2000, late.AirwaySamples[0].TimeStamp);
        }
    }
}
