/*
 * Drives the skill-training screen: while the page is shown, it keeps the display awake and
 * listens for the ventilation timer's whole-second ticks and for the end of the session. Each tick
 * updates the bound elapsed time and latest heart rate. When the session ends, the page moves to
 * the debrief page, and Cancel returns to the root page. Handlers are added in OnNavigatedTo and
 * removed in OnNavigatedFrom, so the two must stay paired.
 */
using System;
using System.Globalization;
using System.Linq;
using AsyncAwaitBestPractices;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T5_Skill
{
	public class SkillTrainingPageViewModel : BaseTrainingPageViewModel
	{
		public string SecondsSinceStart { get; private set; } = "00:00";

		private readonly SessionManager _sessionManager;
		private readonly INavigationService _navigationService;
		private readonly AppSettings _appSettings;
		private readonly TimeService _timeService;

		public override PageTimeoutType PageTimeoutType => PageTimeoutType.Never;

		public SkillTrainingPageViewModel(INavigationService navigationService,
			SessionManager sessionManager,
			LearnerService learnerService,
			TimeService timeService,
			AppSettings appSettings,
			TimeOutService timeOutService) : base(navigationService, sessionManager, timeOutService, learnerService)
		{
			_sessionManager = sessionManager;
			_appSettings = appSettings;
			_navigationService = navigationService;
			_timeService = timeService;
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			DeviceDisplay.KeepScreenOn = true;
			_sessionManager.SessionEnded += OnSessionEnded;
			_timeService.VentilationDurationWholeSecond += EachSecond;
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			base.OnNavigatedFrom(parameters);
			DeviceDisplay.KeepScreenOn = false;
			_sessionManager.SessionEnded -= OnSessionEnded;
			_timeService.VentilationDurationWholeSecond -= EachSecond;
		}

		private void EachSecond(object sender, TimeSpan ventilationDuration)
		{
			// Shows minutes and seconds, e.g. a 75-second duration shows as 01:15.
			SecondsSinceStart = ventilationDuration.ToString(@"mm\:ss", CultureInfo.InvariantCulture);
			RaisePropertyChanged(nameof(SecondsSinceStart));

			var heartRateValueOrDefault = _sessionManager.Summary.HeartRateSamples.LastOrDefault()?.HeartRate;
			// With no heart-rate samples yet, the previously shown heart rate is left unchanged.
			if (!heartRateValueOrDefault.HasValue)
			{
				return;
			}
			
			HeartRate = heartRateValueOrDefault.ToString();
			RaisePropertyChanged(nameof(HeartRate));
			// ShowHeartRate is computed from HeartRate, so bindings to it are refreshed too.
			RaisePropertyChanged(nameof(ShowHeartRate));
		}

		private void OnSessionEnded(object sender, EventArgs e)
		{
			// Unsubscribing before finishing stops a repeated SessionEnded from starting a second
			// navigation.
			_sessionManager.SessionEnded -= OnSessionEnded;
			Finish();
		}

		private void Finish()
		{
			// Navigation is queued on the main thread because the event may come from another
			// thread, and SafeFireAndForget runs it without awaiting.
			Device.BeginInvokeOnMainThread(() => NavigationService.TryNavigateAsync("DebriefPage")
				.SafeFireAndForget());
		}

		public string HeartRate { get; set; }
		public bool ShowHeartRate => _appSettings.ShowHeartRate && !string.IsNullOrEmpty(HeartRate);

		public Command Cancel => new Command(CancelClicked);

		private void CancelClicked()
		{
			_navigationService.GoBackToRootAsync().SafeFireAndForget();
		}
	}
}
