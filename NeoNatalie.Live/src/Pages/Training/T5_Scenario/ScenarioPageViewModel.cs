/*
 * Drives the scenario training page, both with and without a manikin. Arriving on the page keeps
 * the screen awake, subscribes to session and timer events and then starts the session. After
 * that, each whole-second tick copies the latest heart rate, airway valve and head tilt samples
 * from the session summary into bindable properties. Commands open or close the air valve, turn on
 * manual override, force the session to end or cancel back to the root page. When the session
 * ends, the page navigates to the debrief page.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Pages.Training.T5_Scenario.Images;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Enums;
using NewbornTraining.Common.Models.Records;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T5_Scenario
{
   public partial class ScenarioPage : BaseContentPage
   {
   }

   public class ScenarioPageViewModel : BaseTrainingPageViewModel
   {
      private readonly INavigationService _navigationService;
      private readonly SessionManager _sessionManager;
      private readonly TimeService _timeService;

      /// <summary>
      /// The colon is escaped because it is a literal in a custom TimeSpan format. For example, 95
      /// seconds shows as "01:35". Only the minutes component is printed, so 62 minutes shows as
      /// "02:00".
      /// </summary>
      private const string TimeFormat = "mm\\:ss";

      public override PageTimeoutType PageTimeoutType => PageTimeoutType.Never;

      public string SessionDuration { get; private set; } = "00:00";

      public ScenarioPageViewModel(
         INavigationService navigationService,
         SessionManager sessionManager,
         LearnerService learnerService,
         TimeService timeService,
         TimeOutService timeOutService) : base(navigationService, sessionManager, timeOutService, learnerService)
      {
         _navigationService = navigationService;
         _sessionManager = sessionManager;
         _timeService = timeService;

         // Manual override is only offered for the manikin scenario, and the offer is withdrawn
         // once override is turned on.
         CanOverride = sessionManager.SelectedTrainingType == TrainingType.ScenarioWithManikin;

         WithoutManikin = sessionManager.SelectedTrainingType == TrainingType.ScenarioWithoutManikin;

         OpenLungsCommand = new AsyncCommand(OpenLungsAsync);
         CloseLungsCommand = new AsyncCommand(CloseLungsAsync);
      }

      public override void OnNavigatedTo(INavigationParameters parameters)
      {
         base.OnNavigatedTo(parameters);

         // Keeps the device awake for the whole scenario. OnNavigatedFrom turns this off again.
         DeviceDisplay.KeepScreenOn = true;

         _sessionManager.ManikinSessionStarted += OnVentilationsStarted;
         _sessionManager.SessionEnded += OnSessionEnded;

         _timeService.SessionDurationWholeSecond += EachSecond;

         // The session starts only after the handlers are attached, so that the start and end
         // events it raises are not missed. It is not awaited.
         _sessionManager.StartSession().SafeFireAndForget();
      }

      public override void OnNavigatedFrom(INavigationParameters parameters)
      {
         base.OnNavigatedFrom(parameters);

         DeviceDisplay.KeepScreenOn = false;

         // Removing a handler that OnVentilationsStarted or Finish already removed has no effect.
         _sessionManager.ManikinSessionStarted -= OnVentilationsStarted;
         _sessionManager.SessionEnded -= OnSessionEnded;

         _timeService.SessionDurationWholeSecond -= EachSecond;
      }

      public bool IsOverriding { get; set; }

      public bool CanOverride { get; set; }

      public bool WithoutManikin { get; }

      public bool WithManikin => !WithoutManikin;

      public ICommand EnableManualOverrideCommand => new Command(EnableManualOverride);

      /// <summary>
      /// Override is one-way: nothing here turns it off. Turning it on also hides the head tilt
      /// display, because ShowHeadTilt depends on IsOverriding.
      /// </summary>
      private void EnableManualOverride()
      {
         IsOverriding = true;
         CanOverride = false;

         RaisePropertyChanged(nameof(IsOverriding));
         RaisePropertyChanged(nameof(CanOverride));
         RaisePropertyChanged(nameof(ShowHeadTilt));
      }

      public AsyncCommand OpenLungsCommand { get; }

      public AsyncCommand CloseLungsCommand { get; }

      public ICommand FinishCommand => new Command(ForceFinish);

      private void ForceFinish() => _sessionManager.ForceEndSession().SafeFireAndForget();
      
      public Command Cancel => new Command(CancelClicked);

      private void CancelClicked() => _navigationService.GoBackToRootAsync().SafeFireAndForget();

      public bool HasVentilated { get; set; }

      public string HeartRate { get; private set; }

      public bool LungsAreOpen { get; private set; }

      public bool LungsAreClosed => !LungsAreOpen;

      public ImageSource HeadTiltImageSource => Images.Images.HeadTilt;
      public ImageSource HeadTiltMissingImageSource => Images.Images.HeadTiltMissing;

      /// <summary>
      /// Runs on every whole second of session time. The duration text is refreshed each time,
      /// while the other fields change only when samples exist.
      /// </summary>
      private void EachSecond(object _, TimeSpan sessionDuration)
      {
         SessionDuration = sessionDuration.ToString(TimeFormat, CultureInfo.InvariantCulture);
         RaisePropertyChanged(nameof(SessionDuration));

         var heartRate = _sessionManager.Summary.HeartRateSamples.LastOrDefault()?.HeartRate;
         // Without a heart rate sample, HeartRate keeps its previous value, which starts as null.
         if (heartRate.HasValue)
         {
            HeartRate = heartRate.ToString();
            RaisePropertyChanged(nameof(HeartRate));
         }

         var latestAirwayStatus = _sessionManager.Summary.AirwaySamples.LastOrDefault();
         // Until the first airway sample arrives, the lung and head tilt properties stay at their
         // defaults, and ShowHeadTilt stays false.
         if (latestAirwayStatus == null)
            return;

         if (!HasReceivedAirwayStatus)
         {
            HasReceivedAirwayStatus = true;
            RaisePropertyChanged(nameof(HasReceivedAirwayStatus));
         }

         LungsAreOpen = latestAirwayStatus.AirwayValveStatus == AirwayValveStatus.Open;

         // Each derived property (LungsAreClosed, HeadTilted, ShowHeadTilt) is raised alongside
         // its source, because bindings are only notified by name.
         RaisePropertyChanged(nameof(LungsAreOpen));
         RaisePropertyChanged(nameof(LungsAreClosed));

         NoHeadTilt = latestAirwayStatus.HeadTilt == HeadTilt.NoHeadTilt;

         RaisePropertyChanged(nameof(NoHeadTilt));
         RaisePropertyChanged(nameof(HeadTilted));
         RaisePropertyChanged(nameof(ShowHeadTilt));
      }

      public bool ShowHeadTilt => HasReceivedAirwayStatus && !IsOverriding;

      public bool HasReceivedAirwayStatus { get; private set; }

      public bool NoHeadTilt { get; private set; }

      public bool HeadTilted => !NoHeadTilt;

      private void OnVentilationsStarted(object sender, EventArgs _)
      {
         // Acts as a one-shot handler: it detaches itself, so HasVentilated is set at most once
         // per visit.
         _sessionManager.ManikinSessionStarted -= OnVentilationsStarted;

         HasVentilated = true;

         RaisePropertyChanged(nameof(HasVentilated));
      }

      private Task OpenLungsAsync() => _sessionManager.OpenOrCloseAirValveAsync(true);
      private Task CloseLungsAsync() => _sessionManager.OpenOrCloseAirValveAsync(false);

      private void OnSessionEnded(object sender, EventArgs e)
      {
         Finish();
      }

      private void Finish()
      {
         // Detaching first means a second end event cannot trigger a second navigation. The
         // navigation itself is posted to the main thread.
         _sessionManager.SessionEnded -= OnSessionEnded;

         Device.BeginInvokeOnMainThread(()
            => NavigationService.TryNavigateAsync(nameof(Pages.Training.T6_Debrief.DebriefPage)).SafeFireAndForget());
      }
   }
}
