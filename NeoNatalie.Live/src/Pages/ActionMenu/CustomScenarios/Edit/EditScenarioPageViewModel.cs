/*
 * View model for editing a custom scenario's title and text. OnNavigatedTo takes the
 * ScenarioViewModel passed under "EditScenarioKey" and copies its title and text into editable
 * properties, and CanSave is true only when both are non-empty. Saving writes the edits back to
 * that view model, then stores and synchronizes the scenario only if it reports a change, and then
 * navigates back. Disabling first asks the description service whether the scenario may be
 * disabled; if yes, it disables it and navigates back, otherwise it shows an alert. The commands
 * depend on OnNavigatedTo having set the selected scenario.
 */
using AsyncAwaitBestPractices.MVVM;
using Prism.Navigation;
using Prism.Services;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Storage;
using System.Threading.Tasks;

namespace NeoNatalie.Live.Pages.ActionMenu.CustomScenarios.Edit
{
    public class EditScenarioPageViewModel : BasePageViewModel
    {
        private readonly INavigationService _navigationService;
        private ScenarioViewModel _selectedScenarioViewModel;
        private readonly ScenarioDescriptionService _scenarioDescriptionService;
        private readonly StorageSync _storageSync;
        private bool _isSaving;
        private readonly PageDialogService _pageDialogService;
        private string _title;
        private string _text;

        public EditScenarioPageViewModel(INavigationService navigationService, SessionManager sessionManager, ScenarioDescriptionService scenarioDescriptionService, StorageSync storageSync, PageDialogService pageDialogService) : base(navigationService, sessionManager)
        {
            _navigationService = navigationService;
            _scenarioDescriptionService = scenarioDescriptionService;
            _storageSync = storageSync;
            _pageDialogService = pageDialogService;

            DisableCommand = new AsyncCommand(DisableClicked);
            CancelCommand = new AsyncCommand(CancelClicked);
            SaveCommand = new AsyncCommand(SaveClicked);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _selectedScenarioViewModel = parameters.GetValue<ScenarioViewModel>("EditScenarioKey");
            // When the parameter is missing, this returns before base.OnNavigatedTo, leaving Title
            // and Text null and CanSave false.
            if (_selectedScenarioViewModel is null)
                return;
            Title = _selectedScenarioViewModel.Title;
            Text = _selectedScenarioViewModel.Text;
            // The setters raise only CanSave, so Title and Text notifications are raised here to
            // show the loaded values.
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(Text));
            RaisePropertyChanged(nameof(CanSave));
            base.OnNavigatedTo(parameters);
        }

        public AsyncCommand SaveCommand { get; }
        public AsyncCommand DisableCommand { get; }
        public AsyncCommand CancelCommand { get; }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                RaisePropertyChanged(nameof(CanSave));
            }
        }
        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                RaisePropertyChanged(nameof(CanSave));
            }
        }
        public bool CanSave => !string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(Text);


        private async Task SaveClicked()
        {
            // Ignores taps while an earlier save is still awaiting storage, sync or navigation;
            // the finally clears the flag even if a step throws.
            if (_isSaving)
                return;
            try
            {
                _isSaving = true;
                // Assigning to the view model first lets HasChanged judge the edit; when nothing
                // changed, the command only navigates back.
                _selectedScenarioViewModel.Title = Title;
                _selectedScenarioViewModel.Text = Text;
                if (_selectedScenarioViewModel.HasChanged)
                {
                    // The underlying description is updated separately, because that object is
                    // what the service saves.
                    _selectedScenarioViewModel.ScenarioDescription.Title = Title;
                    _selectedScenarioViewModel.ScenarioDescription.Text = Text;
                    await _scenarioDescriptionService.Save(_selectedScenarioViewModel.ScenarioDescription);
                    // Synchronization runs only after the local save has completed.
                    await _storageSync.TrySynchronizeScenariosAsync();
                }
                await _navigationService.TryNavigateBackAsync();
            }
            finally
            {
                _isSaving = false;
            }
        }

        private async Task CancelClicked() => await _navigationService.TryNavigateBackAsync();

        /// <summary>
        /// Unlike saving, this has no re-entry guard.
        /// </summary>
        private async Task DisableClicked()
        {
            var scenarioDescription = _selectedScenarioViewModel.ScenarioDescription;
            var canBeDeletedAfterDisable = await _scenarioDescriptionService.CanDisable(scenarioDescription);
            if(canBeDeletedAfterDisable)
            {
                await _scenarioDescriptionService.Disable(scenarioDescription);
                await _navigationService.TryNavigateBackAsync();
            }
            else
            {
                // The alert has no title, only the not-deleteable message and an OK button; the
                // page stays open.
                await _pageDialogService.DisplayAlertAsync(null, AppResources.ScenarioNotDeleteable, AppResources.Ok);
            }
          
        }
    }
}
