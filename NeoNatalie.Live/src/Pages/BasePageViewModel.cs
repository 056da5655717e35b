/*
 * Base Prism view model that takes its scenario flag and background color from the session manager
 * once, at construction. It tracks whether its page is visible and passes page appearing and
 * disappearing on to an optional timeout service. The three-argument constructor subscribes to the
 * service's timeout event. The two-argument constructor leaves the service null, so the
 * null-conditional calls skip timeout handling. Subclasses choose their timeout by overriding
 * PageTimeoutType and react to returning to the page by overriding OnBackNavigation.
 */
using System;
using Prism.Navigation;
using Prism.Mvvm;
using AsyncAwaitBestPractices;
using Xamarin.Forms;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Styles;
using NeoNatalie.Live.Services;
using Zalrevel.BLE;

namespace NeoNatalie.Live.Pages
{
    public class BasePageViewModel : BindableBase, INavigationAware, INavigatedAware
    {
        private readonly bool _isScenario;
        private readonly SessionManager _sessionManager;
        private readonly TimeOutService _timeOutService;

        public BasePageViewModel(INavigationService navigationService, SessionManager sessionManager)
        {
            NavigationService = navigationService;
            _sessionManager = sessionManager;
            // This is read once, so a later change to the session kind is not seen here, unlike
            // IsSkillSession and ManikinIsRelevant, which read the session manager on every
            // access.
            _isScenario = _sessionManager.IsScenarioSession;
            BackgroundColor = _isScenario ? NeoColors.Orange : NeoColors.Blue;
            IsScenarioSession = _isScenario;
        }

        public BasePageViewModel(INavigationService navigationService, SessionManager sessionManager, TimeOutService timeOutService)
        {
            _timeOutService = timeOutService;
            _timeOutService.PageTimedOut += OnPageTimedOut;

            NavigationService = navigationService;
            _sessionManager = sessionManager;
            _isScenario = _sessionManager.IsScenarioSession;
            BackgroundColor = _isScenario ? NeoColors.Orange : NeoColors.Blue;
            IsScenarioSession = _isScenario;
        }

        private void OnPageTimedOut(object sender, EventArgs e)
        {
            // On every timeout the app navigates back to the root. SafeFireAndForget starts the
            // task without the handler waiting for it.
            NavigationService.GoBackToRootAsync().SafeFireAndForget();
        }

        protected INavigationService NavigationService { get; }
        public bool PageIsVisible { get; private set; }
        public Color BackgroundColor { get; }
        public bool IsScenarioSession { get; }

        public bool IsSkillSession
        {
            get { return _sessionManager.IsSkillSession; }
        }

        public bool ManikinIsRelevant
        {
            get { return _sessionManager.ManikinIsRelevant; }
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            PageIsVisible = true;

            Log.Info($"Navigated to {GetType().Name}");

            // PageTimeoutType is virtual, so the most derived override picks the timeout kind; the
            // base default is Never.
            _timeOutService?.OnPageAppearing(PageTimeoutType);

            // OnBackNavigation runs only on backward navigation, after visibility and the timeout
            // service have already been updated.
            if (parameters.IsBackwardsNavigation())
            {
                OnBackNavigation(parameters);
            }
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
            PageIsVisible = false;
            _timeOutService?.OnPageDisappearing();
        }

        /// <summary>
        /// This is an empty hook for subclasses that need to react when the user returns to their
        /// page.
        /// </summary>
        public virtual void OnBackNavigation(INavigationParameters parameters)
        {
        }

        public virtual PageTimeoutType PageTimeoutType => PageTimeoutType.Never;
    }
}
