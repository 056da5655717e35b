/*
 * Lists the current user's learners and sends both adding and editing a learner to the edit page.
 * On navigation it loads the learners, wraps each record in a LearnerViewModel sorted by name, and
 * announces the new list. Adding builds a fresh record and goes through the same edit path, which
 * shows an alert for the guest entry instead of navigating. Each wrapper keeps its original record
 * so bindings can tell whether the name was edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AsyncAwaitBestPractices.MVVM;
using NastyPrismBugFixes;
using Prism.Navigation;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NewbornTraining.Common.Models.Records;
using Prism.Mvvm;
using Prism.Services;

namespace NeoNatalie.Live.Pages.ActionMenu.Learners
{
    public class LearnersListPageViewModel : BasePageViewModel
    {
        private readonly LearnerService _learnerService;
        private readonly INavigationService _navigationService;
        private readonly AppSettings _appSettings;
        private readonly PageDialogService _pageDialogService;

        public LearnersListPageViewModel(LearnerService learnerService, INavigationService navigationService, AppSettings appSettings, SessionManager sessionManager, PageDialogService pageDialogService) : base(navigationService, sessionManager)
        {
            _appSettings = appSettings;
            _pageDialogService = pageDialogService;
            _learnerService = learnerService;
            _navigationService = navigationService;

            AddLearner = new AsyncCommand(AddLearnerClicked);
        }

        /// <summary>
        /// The new record gets a fresh id and is owned by the last user id from settings. It is
        /// only handed to the edit page, not added to Learners here.
        /// </summary>
        private Task AddLearnerClicked()
        {
            return EditLearnerClicked(new LearnerViewModel(new Learner
            {
                LearnerId = Guid.NewGuid(),
                Owner = _appSettings.LastUserId
            }));
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Learners stays null until this await completes, so bindings see no list before the
            // load finishes.
            var learners = await _learnerService.GetAllLearnersForCurrentUser();

            // Sorting uses the wrapper's Name, which the constructor copies from the record.
            Learners = learners.Select(d => new LearnerViewModel(d)).OrderBy(l => l.Name).ToList();
            RaisePropertyChanged(nameof(Learners));
        }
        
        public List<LearnerViewModel> Learners { get; private set; }

        public Task EditLearnerClicked(LearnerViewModel learner)
        {
            // The guest is recognized only by its name matching the localized Guest text, so any
            // learner with that exact name is blocked as well.
            if (learner.Name == AppResources.Guest)
            {
                return _pageDialogService.DisplayAlertAsync(null, AppResources.CantEditGuest, AppResources.Ok);
            }
            // Passes the whole wrapper, including its original record, to the edit page under this
            // key.
            var @params = new NavigationParameters
            {
                {"EditLearnerKey", learner }
            };

            return _navigationService.TryNavigateAsync("EditLearnerPage", @params);
        }

        public string PageTitle => AppResources.MenuLearners;

        public string AddButtonText => AppResources.EditLearnersAdd;

        public AsyncCommand AddLearner { get; }
    }

    public class LearnerViewModel : BindableBase
    {
        public Learner OriginalLearner {get; private set;}

        public EventHandler NameEdited;

        private string _name;

        public LearnerViewModel(Learner originalLearner)
        {
            OriginalLearner = originalLearner;
            // NameEdited cannot have subscribers yet, so this raises only property notifications,
            // and NameHasChanged starts false.
            Name = originalLearner.Name;
        }

        public string Name
        {
            get { return _name;}
            set
            {
                _name = value;
                NameEdited?.Invoke(this, EventArgs.Empty);

                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(NameHasChanged));
            }
        }

        /// <summary>
        /// Compares against the untouched record, so typing the original name back makes this false
        /// again.
        /// </summary>
        public bool NameHasChanged => _name != OriginalLearner.Name;
    }
}
