/*
 * Holds one training session's recorded data: identifiers, firmware and timing details, learners,
 * the challenge, raw ventilation pressure and volume bytes, heart rate and airway samples,
 * scenario actions and summary scores. The constructor gives each session a fresh id and empty
 * collections. GetDummyData builds a full two-minute example: its heart rate, action and
 * ventilation series are derived from a few local counts and intervals, so changing those shifts
 * them together, while the airway timestamps and summary scores are fixed literals.
 */
using System;
using System.Collections.Generic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.StorageAndSync;
using Newtonsoft.Json;

namespace NewbornTraining.Common.Models.Records
{
    /// <summary>
    /// All collections start empty rather than null, so callers such as RawDataCorrections can
    /// enumerate them straight away.
    /// </summary>
    public class SessionSummary
    {
        /// <summary>
        /// Challenge, FirmwareVersion, SoftwareVersion, Feedback and Improvement are not set here
        /// and stay null.
        /// </summary>
        public SessionSummary()
        {
            SessionId = Guid.NewGuid();
            Learners = new List<Learner>();
            VentilationTrainingSummary = new VentilationTrainingSummary();
            ScenarioActions = new List<ScenarioAction>();
            VentilationPressures = new List<byte>();
            VentilationVolumes = new List<byte>();
            HeartRateSamples = new List<HeartRateSample>();
            AirwaySamples = new List<AirwayStatusSample>();
        }

        /// <summary>
        /// GetDummyData leaves this null, so the dummy session carries no firmware version.
        /// </summary>
        public Version FirmwareVersion { get; set; }
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// GetDummyData overwrites the constructor's id with another fresh Guid.
        /// </summary>
        public Guid SessionId { get; set; }
        public Guid Owner { get; set; }
        public TrainingType TrainingType { get; set; }
        /// <summary>
        /// Both scenario types count, with or without the manikin.
        /// </summary>
        public bool IsScenarioSession => TrainingType != TrainingType.VentilationOnly;
        public List<Learner> Learners { get; set; }
        public Challenge Challenge { get; set; }
        public Guid? UserScenarioId { get; set; }
        public DateTime SessionStart { get; set; }
        public DateTime? VentilationStarted { get; set; }
        public DateTime SessionEnd { get; set; }
        /// <summary>
        /// Stored separately rather than computed from SessionStart and SessionEnd; GetDummyData
        /// sets it to end minus start, which is 120 s.
        /// </summary>
        public TimeSpan Duration { get; set; }
        public int UtcOffsetInMinutes { get; set; }
        /// <summary>
        /// Milliseconds between pressure and volume samples: 10 or 20 depending on firmware, see
        /// Timing.
        /// </summary>
        public int VentilationPressureSampleInterval { get; set; }
        /// <summary>
        /// GetDummyData leaves this at 0.
        /// </summary>
        public int VentilationPressureScaleDownFactor { get; set; }
        /// <summary>
        /// In GetDummyData pressures and volumes get one value per loop step, so both lists stay
        /// the same length and index k of each belongs to the same moment.
        /// </summary>
        public List<byte> VentilationPressures { get; set; }
        public List<byte> VentilationVolumes { get; set; }
        public List<HeartRateSample> HeartRateSamples { get; set; }
        public List<AirwayStatusSample> AirwaySamples { get; set; }
        public List<ScenarioAction> ScenarioActions { get; set; }
        public VentilationTrainingSummary VentilationTrainingSummary { get; set; }
        public Feedback Feedback { get; set; }
        public Feedback Improvement { get; set; }

        /// <summary>
        /// Times come from DateTime.Now, so start and end are local clock times, while
        /// UtcOffsetInMinutes stays 0.
        /// </summary>
        public static SessionSummary GetDummyData()
        {
            int numberOfSamples = 120;
            int initialDelayInSeconds = 10;
            DateTime end = DateTime.Now;
            // With 120 samples, start is 120 s before now and ventilation begins 10 s after start.
            DateTime start = end - TimeSpan.FromSeconds(numberOfSamples);
            DateTime startOfVentilations = start + TimeSpan.FromSeconds(initialDelayInSeconds);
            int sampleIntervalInMilliseconds = 1000;

            // Airway timestamps are milliseconds from session start, every 30 s; a first sample at
            // 0 is already what CorrectFirstAirwaySampleDelay would produce.
            List<AirwayStatusSample> airwaySamples = new List<AirwayStatusSample>
            {
                new AirwayStatusSample()
                {
                    HeadTilt = HeadTilt.NoHeadTilt,
                    AirwayValveStatus = AirwayValveStatus.Closed,
                    CombinedAirwayStatus = CombinedAirwayStatus.NoHeadTilt,
                    TimeStamp = 0
                },
                new AirwayStatusSample()
                {
                    HeadTilt = HeadTilt.HeadTilt,
                    AirwayValveStatus = AirwayValveStatus.Closed,
                    CombinedAirwayStatus = CombinedAirwayStatus.ClosedAirway,
                    TimeStamp = 30000
                },
                new AirwayStatusSample()
                {
                    HeadTilt = HeadTilt.HeadTilt,
                    AirwayValveStatus = AirwayValveStatus.Open,
                    CombinedAirwayStatus = CombinedAirwayStatus.OpenAirway,
                    TimeStamp = 60000
                },
                new AirwayStatusSample()
                {
                    HeadTilt = HeadTilt.HeadTilt,
                    AirwayValveStatus = AirwayValveStatus.Closed,
                    CombinedAirwayStatus = CombinedAirwayStatus.ClosedAirway,
                    TimeStamp = 90000
                }
            };

            List<HeartRateSample> heartRateSamples = new List<HeartRateSample>(numberOfSamples);
            // Starts at 1, so there are 119 samples, from 1000 ms to 119000 ms, with rates 51 to
            // 169.
            for (int i = 1; i < numberOfSamples; i++)
            {
                heartRateSamples.Add(new HeartRateSample()
                {
                    HeartRate = 50 + i,
                    TimeStamp = sampleIntervalInMilliseconds * i
                });
            }
            // One action at session start and one at 120 × 1000 = 120000 ms, the session end.
            List<ScenarioAction> actions = new List<ScenarioAction>
            {
                new ScenarioAction
                {
                    TimeStamp = 0, Action = ActionType.Breathing
                },
                new ScenarioAction
                {
                    TimeStamp = numberOfSamples * sampleIntervalInMilliseconds, Action = ActionType.Breathing
                }
            };

            // Matches the 20 ms gap that firmware newer than
            // LastVersionWith10MillisecondsBetweenSamples uses; the integer division below needs
            // an interval that divides 1000, since 30 would truncate 33.3 to 33 samples per
            // second.
            int ventilationSamplingIntervalInMilliseconds = 20;
            // 1000 / 20 = 50 samples per second, so ventilation starts at index 10 * 50 = 500.
            int startOfVentilationsIndex = initialDelayInSeconds * (sampleIntervalInMilliseconds / ventilationSamplingIntervalInMilliseconds);
            // 120 * 50 = 6000 samples; the loop fills indexes 500 to 5999, giving 5500 values.
            int numberOfVentilations = numberOfSamples * (sampleIntervalInMilliseconds / ventilationSamplingIntervalInMilliseconds);
            // Capacity is 6000 but only 5500 values are added, because the lists begin at
            // VentilationStarted, 10 s after SessionStart, so list index k falls at
            // VentilationStarted plus k × 20 ms.
            List<byte> pressures = new List<byte>(numberOfVentilations);
            List<byte> volumes = new List<byte>(numberOfVentilations);
            // Pressure uses the absolute index, so its ramp starts mid-cycle at 500 % 80 = 20,
            // while volume uses the offset from the start index and begins at 0.
            for (int i = startOfVentilationsIndex; i < numberOfVentilations; i++)
            {
                // Repeats a 0 to 79 pressure ramp.
                pressures.Add((byte)(i % 80));
                // Cast wraps at 256, so volumes run 0 to 255 repeatedly.
                volumes.Add((byte)(i - startOfVentilationsIndex));
            }

            // The VentilationTrainingSummary figures are literals and are not derived from the
            // generated pressure, volume or airway samples.
            SessionSummary summary = new SessionSummary
            {
                SessionStart = start,
                SessionEnd = end,
                Duration = end - start,
                SessionId = Guid.NewGuid(),
                Challenge = new Challenge(PatientCase.LowHeartRateAndStiffLungs),
                AirwaySamples = airwaySamples,
                Learners = new List<Learner>
                {
                    new Learner
                    {
                        // Placeholder learner names.
                        Name = "Dummy1"
                    },
                    new Learner
                    {
                        Name = "Dummy2"
                    }
                },
                HeartRateSamples = heartRateSamples,
                VentilationStarted = startOfVentilations,
                VentilationPressures = pressures,
                VentilationPressureSampleInterval = ventilationSamplingIntervalInMilliseconds,
                VentilationVolumes = volumes,
                VentilationTrainingSummary = new VentilationTrainingSummary
                {
                    NumberOfValidVentilations = 100,
                    NumberOfVentilationAttempts = 110,
                    NumberOfTooHighPressureVentilationsSecondPhase = 41,
                    NumberOfTooLowPressureVentilationsFirstPhase = 12,
                    NumberOfTooLowPressureVentilationsSecondPhase = 15,
                    NumberOfVentilationAttemptsWithHeadTiltFail = 15,
                    PercentOfValidVentilations = 90,
                    RatioOfVentilationTime = 91,
                    RatioOfVentilationAttemptsWithoutHeadTilt = 88,
                    RatioOfVentilationsWithTooLowPressure = 81,
                    VentilationRate = 60,
                    VentilationTime = 75,
                    TotalTimeUsedInSession = 120
                },
                ScenarioActions = actions
            };

            return summary;
        }
    }
}
