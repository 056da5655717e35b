/*
 * Records one session's manikin data into a shared SessionSummary, timestamped through the
 * TimeService. The constructor subscribes to the manikin's events, and each handler appends
 * samples or results to the summary. Pressure and volume waves are kept only after the first
 * ventilation. Heart rate and airway samples are kept from the start, except in VentilationOnly
 * training, where they also wait for that first ventilation. When the manikin sends its session
 * result, the summary receives statistics and feedback and SummaryReceived fires. Dispose then
 * detaches the data handlers and clears the ventilation flag.
 */
using NeoNatalie.Live.Manikin;
using NeoNatalie.Live.Manikin.Models;
using NeoNatalie.Live.Services;
using NewbornTraining.Common;
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using Zalrevel.BLE;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NeoNatalie.Live.Session
{
    public class ManikinDataReceiver
    {
        private readonly Manikin.Manikin _manikin;
        private readonly TimeService _timeService;
        private readonly SessionSummary _session;
        /// <summary>
        /// Set by the ventilation-start handler and cleared by Dispose; it decides which incoming
        /// data is kept.
        /// </summary>
        private bool _firstVentilationHasOccured;
        /// <summary>
        /// Divisor applied to every pressure sample: 1 for current firmware, a firmware constant
        /// for old firmware.
        /// </summary>
        private int _scaleDownFactor;

        public event EventHandler VentilationStarted;
        public event EventHandler SummaryReceived;

        public ManikinDataReceiver(Manikin.Manikin manikin, TimeService timeService, SessionSummary session)
        {
            _session = session;
            _manikin = manikin;
            _timeService = timeService;
            SubscribeToManikin(manikin);
            // Must run after _manikin and _session are assigned, because it reads the firmware
            // flag and writes into the summary.
            PrepareScaling();
        }

        private void SubscribeToManikin(Manikin.Manikin manikin)
        {
            manikin.StudentStartedVentilating += ManikinOnStudentStartedVentilating;
            manikin.AirwayStatusReceived += ManikinOnAirwayStatusReceived;
            manikin.HeartRateReceived += ManikinOnHeartRateReceived;
            manikin.VentilationPressureWavesReceived += ManikinOnVentilationPressureWavesReceived;
            manikin.VentilationVolumeWavesReceived += ManikinOnVentilationVolumeWavesReceived;
            manikin.SessionStopped += ManikinSessionStopped;
            manikin.SessionResultReceived += ManikinOnSessionResultReceived;
        }

        private void PrepareScaling()
        {
            _scaleDownFactor = _manikin.HasOldFirmWare ? NewbornTrainingConstants.VentilationPressureScaleDownFactor_OldFirmware : 1;
            // The factor is written into the summary next to the pressures it was applied to.
            _session.VentilationPressureScaleDownFactor = _scaleDownFactor;
        }

        private void ManikinOnStudentStartedVentilating(object sender, EventArgs e)
        {
            // TimeService has to record the start before its VentilationStart can be copied into
            // the summary.
            _timeService.OnVentilationStart();
            _session.VentilationStarted = _timeService.VentilationStart;
            _firstVentilationHasOccured = true;
            // Raised each time the manikin reports a start; SessionManager detaches after the
            // first one.
            VentilationStarted?.Invoke(this, EventArgs.Empty);
        }

        private void ManikinOnVentilationVolumeWavesReceived(object sender, byte[] volumes)
        {
            if (!_firstVentilationHasOccured)
            {
                return;
            }

            _session.VentilationVolumes.AddRange(volumes);
            Log.Debug("Volume wave stored");
        }
        
        private void ManikinOnVentilationPressureWavesReceived(object sender, byte[] rawPressureData)
        {
            if (!_firstVentilationHasOccured)
            {
                return;
            }

            // Old firmware sends ten 16-bit values, so at least 20 bytes; each is read in the
            // platform's byte order, divided and cast to a byte. With a factor of 3, for example,
            // a raw value of 300 is stored as 100. Newer firmware sends one byte per sample,
            // divided by 1 and so kept as is.
            List<byte> receivedPressureWave = _manikin.HasOldFirmWare
                ? Enumerable.Range(0, 10).Select(n => BitConverter.ToInt16(rawPressureData, 2 * n)).Select(p => (byte)(p / _scaleDownFactor)).ToList()
                : rawPressureData.Select(p => (byte)(p / _scaleDownFactor)).ToList();

            _session.VentilationPressures.AddRange(receivedPressureWave);
            // Logs both the scaled values and the raw bytes, so the scaling can be compared in the
            // log.
            Log.Debug($"Pressure wave stored: {string.Join(",", receivedPressureWave)} raw:{string.Join(",", rawPressureData)}");
        }

        private void ManikinOnHeartRateReceived(object sender, int heartRate)
        {
            if(!ShouldRegisterManikinData())
            {
                return;
            }

            _session.HeartRateSamples.Add(new HeartRateSample { HeartRate = heartRate, TimeStamp = _timeService.Timestamp });
            Log.Debug("Heart rate stored");
        }

        /// <summary>
        /// True for every training type other than VentilationOnly; for VentilationOnly only once
        /// the first ventilation has been seen.
        /// </summary>
        private bool ShouldRegisterManikinData()
        {
            //Must not write data before first ventilation is detected if doing skills
            return _session.TrainingType != TrainingType.VentilationOnly || _firstVentilationHasOccured;
        }

        private void ManikinOnAirwayStatusReceived(object sender, ManikinAirwayStatus manikinAirwayStatus)
        {
            if (!ShouldRegisterManikinData())
            {
                return;
            }

            _session.AirwaySamples.Add(new AirwayStatusSample
            {
                AirwayValveStatus = manikinAirwayStatus.AirwayValveStatus,
                HeadTilt = manikinAirwayStatus.HeadTilt,
                CombinedAirwayStatus = GetOverallAirwayStatus(manikinAirwayStatus),
                TimeStamp = _timeService.Timestamp
            });
            Log.Debug("Airway status stored");
        }

        private CombinedAirwayStatus GetOverallAirwayStatus(ManikinAirwayStatus manikinAirwayStatus)
        {
            // A missing head tilt outranks the valve state, so no tilt with an open valve still
            // gives NoHeadTilt.
            if (manikinAirwayStatus.HeadTilt == HeadTilt.NoHeadTilt)
            {
                return CombinedAirwayStatus.NoHeadTilt;
            }

            // With head tilt present, only an Open valve gives OpenAirway; every other valve
            // status falls through to ClosedAirway.
            if (manikinAirwayStatus.AirwayValveStatus == AirwayValveStatus.Open)
            {
                return CombinedAirwayStatus.OpenAirway;
            }

            return CombinedAirwayStatus.ClosedAirway;
        }

        private void ManikinSessionStopped(object sender, EventArgs e)
        {
            // TimeService closes the session first, so its SessionEnd and TotalSessionDuration are
            // final when copied.
            _timeService.OnSessionEnd();
            _session.SessionEnd = _timeService.SessionEnd;
            _session.Duration = _timeService.TotalSessionDuration;
        }

        /// <summary>
        /// Not gated by the ventilation flag. It copies the manikin's figures into a
        /// VentilationTrainingSummary and derives Feedback from them with FeedBackProvider.
        /// </summary>
        private void ManikinOnSessionResultReceived(object sender, ManikinSessionSummary summary)
        {
            VentilationTrainingSummary ventilationTrainingSummary = new VentilationTrainingSummary {
                VentilationRate = summary.VentilationRate,
                VentilationTime = summary.VentilationTimeFirstMinute,
                NumberOfValidVentilations = summary.NumberOfValidVentilations,
                NumberOfVentilationAttempts = summary.NumberOfVentilationAttempts,
                NumberOfTooHighPressureVentilationsSecondPhase = summary.NumberOfTooHighPressureVentilationsSecondPhase,
                NumberOfTooLowPressureVentilationsFirstPhase = summary.NumberOfTooLowPressureVentilationsFirstPhase,
                NumberOfTooLowPressureVentilationsSecondPhase = summary.NumberOfTooLowPressureVentilationsSecondPhase,
                PercentOfValidVentilations = summary.PercentOfValidVentilations,
                RatioOfVentilationTime = summary.RatioOfVentilationTime,
                TotalTimeUsedInSession = summary.TotalTimeUsedInSession,
                RatioOfVentilationAttemptsWithoutHeadTilt = summary.RatioOfVentilationAttemptsWithoutHeadTilt,
                RatioOfVentilationsWithTooLowPressure = summary.RatioOfVentilationsWithTooLowPressure,
                NumberOfVentilationAttemptsWithHeadTiltFail = summary.NumberOfVentilationAttemptsWithHeadTiltFail,
                SessionTimedOut = summary.SessionTimedOut,
            };

            Feedback feedback = FeedBackProvider.GetVentilationFeedback(ventilationTrainingSummary);

            _session.VentilationTrainingSummary = ventilationTrainingSummary;
            _session.Feedback = feedback;
            Log.Debug("Ventilation summary stored");
            // Summary and feedback must be stored before this fires, because the SessionManager
            // handler reads both while ending the session.
            SummaryReceived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Detaches the sample and result handlers, so data arriving after the session no longer
        /// changes the summary; the ventilation-start and session-stopped handlers stay attached.
        /// </summary>
        public void Dispose()
        {
            _firstVentilationHasOccured = false;
            _manikin.AirwayStatusReceived -= ManikinOnAirwayStatusReceived;
            _manikin.HeartRateReceived -= ManikinOnHeartRateReceived;
            _manikin.VentilationPressureWavesReceived -= ManikinOnVentilationPressureWavesReceived;
            _manikin.VentilationVolumeWavesReceived -= ManikinOnVentilationVolumeWavesReceived;
            _manikin.SessionResultReceived -= ManikinOnSessionResultReceived;
            Log.Debug("Stopped recording");
        }
    }
}
