/*
 * Drives one training session at a time. CreateNewSession picks the training type and resets
 * per-session state, and SetDeviceAndConnect attaches a manikin. StartSession builds the
 * SessionSummary; for manikin types it hands that summary to a new ManikinDataReceiver and
 * initializes the manikin levels. The receiver's SummaryReceived event ends a manikin session: the
 * receiver is disposed, improvement is computed, learners are updated, and the summary is saved
 * before SessionEnded fires. PreviousFeedback and PreviousActualPatientCase carry from one session
 * to the next, so each round is compared with the one before it.
 */
using NeoNatalie.Live.Manikin;
using NeoNatalie.Live.PlatformImplementations;
using NeoNatalie.Live.Services;
using NewbornTraining.Common.Models.BusinessLogic;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using AsyncAwaitBestPractices;
using Zalrevel.BLE;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Session
{
    public class SessionManager
    {
        private readonly TimeService _timeService;
        private readonly LearnerService _learnerService;
        private readonly SessionService _sessionService;
        private readonly string _appVersion;
        /// <summary>
        /// Replaced on each manikin StartSession; its events are detached as they fire.
        /// </summary>
        private ManikinDataReceiver _manikinDataReceiver;

        public event EventHandler ManikinSessionStarted;
        public event EventHandler SessionEnded;

        public SessionManager(IAppVersionProvider appVersionProvider, TimeService timeService, LearnerService learnerService, SessionService sessionService)
        {
            _timeService = timeService;
            _learnerService = learnerService;
            _sessionService = sessionService;
            _appVersion = appVersionProvider.GetVersion();
        }

        public TrainingType SelectedTrainingType { get; private set; }

        /// <summary>
        /// True for every type except VentilationOnly, so ScenarioWithoutManikin also counts as a
        /// scenario session.
        /// </summary>
        public bool IsScenarioSession => SelectedTrainingType != TrainingType.VentilationOnly;

        public bool IsSkillSession => SelectedTrainingType == TrainingType.VentilationOnly;

        /// <summary>
        /// Every type except ScenarioWithoutManikin needs a connected manikin before StartSession.
        /// </summary>
        public bool ManikinIsRelevant => SelectedTrainingType != TrainingType.ScenarioWithoutManikin;

        public Manikin.Manikin CurrentManikin { get; private set; }

        public CustomScenarioDescription SelectedScenarioDescription { get; set; }

        public PatientCase SelectedPatientCase { get; set; }

        public SessionSummary Summary { get; private set; }

        public bool IsNewDebrief { get; private set; }

        public Feedback PreviousFeedback { get; private set; }

        public PatientCase PreviousActualPatientCase { get; private set; }

        /// <summary>
        /// PreviousFeedback is reset here, but PreviousActualPatientCase is left from the last
        /// round.
        /// </summary>
        public void CreateNewSession(TrainingType trainingType)
        {
            SelectedTrainingType = trainingType;
            // Manikin sessions default to the Normal case; training without a manikin has no
            // challenge.
            SelectedPatientCase = ManikinIsRelevant ? PatientCase.Normal : PatientCase.NotSelected;
            SelectedScenarioDescription = null;
            Summary = null;
            IsNewDebrief = true;
            PreviousFeedback = Feedback.NotApplicable;
            // Any earlier manikin is dropped, so manikin types need SetDeviceAndConnect again
            // before StartSession.
            ClearSelectedManikin();
        }

        /// <summary>
        /// Disconnects and disposes any current manikin first, so at most one is held; it returns
        /// the task from ConnectAndSubscribeToDataAsync.
        /// </summary>
        public Task<bool> SetDeviceAndConnect(IDevice device)
        {
            ClearSelectedManikin();
            CurrentManikin = new Manikin.Manikin(device);
            return CurrentManikin.ConnectAndSubscribeToDataAsync();
        }

        public void ClearSelectedManikin()
        {
            // Does nothing when no manikin is held.
            if (CurrentManikin == null)
            {
                return;
            }

            CurrentManikin?.Disconnect();
            CurrentManikin?.Dispose();
            CurrentManikin = null;
        }

        public Task StartSession()
        {
            // Throws NotSupportedException for manikin training types when no manikin is
            // connected.
            AssertStateBeforeSessionStart();

            Summary = new SessionSummary
            {
                SoftwareVersion = _appVersion,
                TrainingType = SelectedTrainingType,
                Learners = _learnerService.Participants,
                UserScenarioId = SelectedScenarioDescription?.UserScenarioId,
                UtcOffsetInMinutes = TimeService.UtcOffsetInMinutes
            };

            // If General Training we don't want a challenge. Otherwise we want a challenge with the corresponding case:
            if (SelectedPatientCase != PatientCase.NotSelected)
            {
                // No challenge is created when the case is NotSelected, so Summary.Challenge stays
                // null.
                Summary.Challenge = new Challenge(SelectedPatientCase);
            }

            // Every type records its start here; skill sessions overwrite it at the first
            // ventilation.
            _timeService.OnNewSession();
            Summary.SessionStart = _timeService.SessionStart;
            Log.Debug("SESSION STARTED:" + Summary.SessionStart);

            // No receiver is created here, so a session without a manikin ends only through
            // ForceEndSession.
            if (!ManikinIsRelevant)
            {
                return Task.CompletedTask;
            }

            Summary.FirmwareVersion = CurrentManikin.Firmware;
            Summary.VentilationPressureSampleInterval = CurrentManikin.VentilationPressureSampleInterval;

            _manikinDataReceiver = new ManikinDataReceiver(CurrentManikin, _timeService, Summary);
            // SummaryReceived, raised once the manikin delivers its result, is what ends a manikin
            // session.
            _manikinDataReceiver.SummaryReceived += ManikinOnSessionStopped;
            _manikinDataReceiver.VentilationStarted += OnVentilatingStarted;

            return CurrentManikin.InitializeLevels(Summary.Challenge);
        }

        private void AssertStateBeforeSessionStart()
        {
            if (ManikinIsRelevant && CurrentManikin == null)
            {
                throw new NotSupportedException($"Can not start session of {nameof(SelectedTrainingType)}:{SelectedTrainingType} without a manikin");
            }
        }

        private void OnVentilatingStarted(object sender, EventArgs e)
        {
            // Detaches on the first call, so later ventilation-start reports cannot reset the
            // session clock.
            _manikinDataReceiver.VentilationStarted -= OnVentilatingStarted;

            //For skills training the session start = the time of first ventilation. (Not clientside recorded state as for scenario-based training)
            if (IsSkillSession)
            {
                _timeService.OnNewSession();
                Summary.SessionStart = _timeService.SessionStart;
            }

            Log.Debug("VENTILATION STARTED:" + Summary.VentilationStarted);
            ManikinSessionStarted?.Invoke(this, EventArgs.Empty);
        }

        public Task OpenOrCloseAirValveAsync(bool doOpen)
        {
            // Records the action before sending the command, so it needs a started Summary as well
            // as a manikin.
            AddScenarioAction(doOpen ? ActionType.LungsOpened : ActionType.LungsClosed);
            return CurrentManikin.OpenOrCloseAirValve(doOpen);
        }

        public Task ForceBabyToStopCryingAsync()
        {
            if(!ManikinIsRelevant)
            {
                return Task.CompletedTask;
            }

            return CurrentManikin?.ForceBabyToStopCryingAsync();
        }

        internal void AddScenarioAction(ActionType action)
        {
            // Throws if called before StartSession has created Summary.
            Summary.ScenarioActions.Add(new ScenarioAction { Action = action, TimeStamp = _timeService.Timestamp });
        }
        
        private void ManikinOnSessionStopped(object sender, EventArgs eventArgs)
        {
            _manikinDataReceiver.SummaryReceived -= ManikinOnSessionStopped;
            // SafeFireAndForget runs the async end without awaiting it, so exceptions from saving
            // do not propagate back into the manikin's event.
            _manikinDataReceiver.Dispose(); //Stop recording data before session ends. Data from event deceleration may lead to unexpected behaviour
            OnSessionEnd().SafeFireAndForget();
        }

        /// <summary>
        /// Improvement is computed first because it reads Summary.Feedback. The airway correction
        /// runs before saving, and SessionEnded fires whether or not the save reported success.
        /// </summary>
        private async Task OnSessionEnd()
        {
            CalculateImprovement();
            await _learnerService.ParticipantsCompletedTrainingAsync(SelectedPatientCase); //Must be before storing summary so participant count is correct
            RawDataCorrections.CorrectFirstAirwaySampleDelay(Summary);
            bool success = await _sessionService.SaveSessionSummary(Summary);
            Log.Debug($"Session saved: {success}");
            Log.Debug("Invoking session end eventhandler");
            SessionEnded?.Invoke(this, EventArgs.Empty);
            Log.Debug("MANIKIN SESSION STOPPED:" + Summary.SessionEnd);
        }

        /// <summary>
        /// For example, if the previous round was Normal with feedback X and this round's actual
        /// case is Normal without a timeout, Improvement becomes X only when IsImprovement(X,
        /// current) holds. Without a challenge, the null case never equals the stored case, so
        /// VentilationTrainingSummary is not read. A null SessionTimedOut counts as not timed out.
        /// </summary>
        private void CalculateImprovement()
        {
            // Improvement is only judged against a previous round with the same actual case that
            // did not time out. A session without a manikin has no challenge, so nothing to compare.
            if (Summary.Challenge?.ActualPatientCase != PreviousActualPatientCase || Summary.VentilationTrainingSummary.SessionTimedOut.GetValueOrDefault())
            {
                Summary.Improvement = Feedback.NotApplicable;
            }
            else
            {
                bool isImprovement = FeedBackProvider.IsImprovement(PreviousFeedback, Summary.Feedback);
                Summary.Improvement = isImprovement ? PreviousFeedback : Feedback.NotApplicable; //Can only have feedback on improvement, and that is what it was in the PREVIOUS round
            }

            //Update internal values
            PreviousFeedback = Summary.Feedback;
            // Sessions without a challenge store NotSelected, so a later round with a challenge
            // never matches it.
            PreviousActualPatientCase = Summary.Challenge?.ActualPatientCase ?? PatientCase.NotSelected;
        }

        /// <summary>
        /// Loads a saved summary for viewing without a new round; for non-manikin types the current
        /// SelectedPatientCase is left unchanged.
        /// </summary>
        public void SetupSummaryForDebriefViewing(SessionSummary summary)
        {
            IsNewDebrief = false;
            Summary = summary;
            SelectedTrainingType = summary.TrainingType;
            if (ManikinIsRelevant)
            {
                SelectedPatientCase = summary.Challenge.SelectedPatientCase;
            }
        }

        /// <summary>
        /// Logs a Timeout action first. Sessions without a manikin end at once through
        /// OnSessionEnd; manikin sessions return the manikin's ForceEndSession task, and their
        /// end-of-session work runs from the SummaryReceived handler.
        /// </summary>
        public Task ForceEndSession()
        {
            AddScenarioAction(ActionType.Timeout);

            if(!ManikinIsRelevant)
            {
                return OnSessionEnd();
            }

            return CurrentManikin.ForceEndSession();
        }
    }
}
