/*
 * Backs a page for editing one learner that arrives as a navigation parameter. The user can rename
 * the learner, disable the learner or go back, each through an async command. Saving asks the
 * learner service whether the new name is valid before writing it onto the original learner, then
 * starts a learner sync in the background. Disabling first asks the service whether it is allowed
 * and shows an alert if it is refused.
 */
using AsyncAwaitBestPractices;
using AsyncAwaitBestPractices.MVVM;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Storage;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Pages.ActionMenu.Learners.Edit
{
    public class EditLearnerPageViewModel : BasePageViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly LearnerService _learnerService;
        private readonly StorageSync _storageSync;
        private readonly PageDialogService _pageDialogService;

        public EditLearnerPageViewModel(INavigationService navigationService,
            SessionManager sessionManager,
            LearnerService learnerService,
            PageDialogService pageDialogService,
            StorageSync storageSync) : base(navigationService, sessionManager)
        {
            CancelCommand = new AsyncCommand(GoBack);
            SaveCommand = new AsyncCommand(SaveClicked);
            DisableCommand = new AsyncCommand(DisableClicked);

            _navigationService = navigationService;
            _learnerService = learnerService;
            _storageSync = storageSync;
            _pageDialogService = pageDialogService;
        }

        public AsyncCommand DisableCommand { get; set; }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // All three command handlers read SelectedLearner, so they depend on this assignment
            // having run first.
            SelectedLearner = parameters.GetValue<LearnerViewModel>("EditLearnerKey");
            // The auto-property setter raises no change notification, so bindings are told about
            // the new learner here.
            RaisePropertyChanged(nameof(SelectedLearner));

            base.OnNavigatedTo(parameters);
        }

        public LearnerViewModel SelectedLearner { get; set; }

        public AsyncCommand CancelCommand { get; }
        public AsyncCommand SaveCommand { get; }

        private async Task SaveClicked()
        {
            // An unchanged name skips validation and saving entirely and simply returns to the
            // previous page.
            if (!SelectedLearner.NameHasChanged)
            {
                await GoBack();
            }
            else if (await _learnerService.IsValidName(SelectedLearner.OriginalLearner, SelectedLearner.Name))
            {
                var learner = SelectedLearner.OriginalLearner;
                // The new name is copied onto the original learner object, and that object is what
                // gets saved.
                learner.Name = SelectedLearner.Name;
                await _learnerService.SaveLearner(learner);
                // The sync is not awaited, so going back does not wait for it to finish.
                _storageSync.TrySynchronizeLearnersAsync().SafeFireAndForget();
                await GoBack();
            }
            else
            {
                // The rejected name is inserted into the localized message, and the page stays
                // open so the user can try another name.
                string msg = string.Format(AppResources.NameXAlreadyTaken, SelectedLearner.Name);
                await _pageDialogService.DisplayAlertAsync(null, msg, AppResources.Ok);
            }
        }

        private Task GoBack() => _navigationService.GoBackAsync();

        private async Task DisableClicked()
        {
            var learner = SelectedLearner.OriginalLearner;
            if (await _learnerService.CanDisable(learner))
            {
                await _learnerService.Disable(learner);
                await _navigationService.TryNavigateBackAsync(null);
            }
            else
            {
                // A refused disable leaves the learner unchanged and keeps the page open.
                await _pageDialogService.DisplayAlertAsync(null, AppResources.LearnerNotDeleteable, AppResources.Ok);
            }
        }
    }
}
