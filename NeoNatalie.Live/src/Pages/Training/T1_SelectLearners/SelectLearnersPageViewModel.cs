/*
 * Backs the page where the user picks learners for a training session. On first navigation it
 * loads the current user's learners sorted by name, without awaiting, and filters them by a name
 * prefix whenever the search text changes. In a scenario session several learners may be selected;
 * otherwise selecting one clears the rest. Continue records the selected learner ids with the
 * learner service and opens ConnectionPage, or shows an alert when none is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.PlatformImplementations;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Records;
using Prism.Navigation;
using Prism.Services;

namespace NeoNatalie.Live.Pages.Training.T1_SelectLearners
{
	public class SelectLearnersPageViewModel : BaseTrainingPageViewModel
	{
		private readonly LearnerService _learnerService;
		private readonly PageDialogService _pageDialogService;
		private readonly IPermissionHelper _permissionHelper;
		/// <summary>
		/// Full sorted list. Learners is either this same instance or a filtered copy of it, so
		/// selection flags set through either view are shared.
		/// </summary>
		private List<LearnerViewModel> _allLearners;
		private string _searchText;

		public SelectLearnersPageViewModel(INavigationService navigationService, SessionManager sessionManager
			, LearnerService learnerService, PageDialogService pageDialogService, IPermissionHelper permissionHelper, TimeOutService timeOutService)
			: base(navigationService, sessionManager, timeOutService, learnerService)
		{
			_learnerService = learnerService;
			_pageDialogService = pageDialogService;
			_permissionHelper = permissionHelper;

			_allLearners = new List<LearnerViewModel>();
			Learners = new List<LearnerViewModel>();
			Title = IsScenarioSession ? AppResources.SelectTeam : AppResources.SelectLearner;
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// only on first entry
			if (parameters.GetNavigationMode() != NavigationMode.New)
			{
				return;
			}

			Learners.Clear();
			// Not awaited, so Learners stays empty until loading finishes and raises its change
			// notification.
			LoadLearners().SafeFireAndForget();
			_permissionHelper.CheckBluetoothEnabled().SafeFireAndForget();
			base.OnNavigatedTo(parameters);
		}


		public string Title { get; }

		public bool CanSelectMultipleLearners => IsScenarioSession;

		public List<LearnerViewModel> Learners { get; private set; }

		public string SearchText
		{
			get => _searchText;
			set
			{
				_searchText = value;
				// Refilters on every change, so an empty or null value shows the whole list again.
				FilterLearners();
			}
		}

		public bool CanContinue => _allLearners?.Any(l => l.Selected) == true;

		// label to denote selected learners in UI
		public string SelectedLearnerNames
		{
			get
			{
				var selected = _allLearners.Where(l => l.Selected).Select(l => l.Learner).ToList();
				return !selected.Any() ? AppResources.NoLearnersSelected : $"{AppResources.SelectedLearners} {LearnerService.GetNames(selected)}";
			}
		}

		//----------------------------------
		private async Task LoadLearners()
		{
			var learners = await _learnerService.GetAllLearnersForCurrentUser();
			// Replaces the list wholesale, so any earlier selection flags are dropped.
			_allLearners = learners.OrderBy(l => l.Name).Select(l => new LearnerViewModel(l, BackgroundColor)).ToList();
			FilterLearners();
			RaisePropertyChanged(nameof(Learners));
		}

		private void FilterLearners()
		{
			if (string.IsNullOrEmpty(SearchText))
			{
				Learners = _allLearners;
			}
			else
			{
				Learners = _allLearners
					.Where(l => l.Name.StartsWith(SearchText, StringComparison.OrdinalIgnoreCase))
					.ToList();
			}
			RaisePropertyChanged(nameof(Learners));
		}

		//----------------------------------
		public void ToggleSelectedLearner(LearnerViewModel toggledLearner)
		{
			// Read before clearing. Otherwise, in single-select mode, tapping the selected learner
			// would read false after the clear and reselect it instead of leaving none selected.
			var isSelected = !toggledLearner.Selected;
			if (!IsScenarioSession)
			{
				// only one learner may be selected
				foreach (var learner in _allLearners)
				{
					learner.Selected = false;
				}
			}

			toggledLearner.Selected = isSelected;
			// Both properties are computed, so the UI must be told to re-read them.
			RaisePropertyChanged(nameof(SelectedLearnerNames));
			RaisePropertyChanged(nameof(CanContinue));
		}

		//----------------------------------
		public AsyncCommand ContinueCommand => new AsyncCommand(Continue);
		private Task Continue()
		{
			if (CanContinue)
			{
				return GotoConnectionPageAsync();
			}

			var messageResource = IsScenarioSession ? AppResources.SelectLearnerPageNoLearnersMessage : AppResources.SelectLearnerPageNoLearnerMessage;
			return _pageDialogService.DisplayAlertAsync(AppResources.SelectLearnerPageNoLearnerTitle, messageResource, AppResources.Ok);
		}

		private async Task GotoConnectionPageAsync()
		{
			var selectedLearners = _allLearners.Where(l => l.Selected).Select(l => l.Id).ToList();
			// Keeps the continuation on the captured context, so navigation runs there.
			await _learnerService.SelectParticipants(selectedLearners).ConfigureAwait(true);

			await NavigateToConnectionPage();
		}

		private Task NavigateToConnectionPage()
		{
			return NavigationService.TryNavigateAsync("ConnectionPage");
		}
	}
}
