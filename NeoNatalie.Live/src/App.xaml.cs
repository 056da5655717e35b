/*
 * Builds the Prism container and starts the app from it. Prism calls RegisterTypes first, which
 * adds each service as one shared instance and binds every page to its view model under the page's
 * class name. OnInitialized runs afterwards and takes the logger, settings and data services out
 * of that container before the first navigation. Sign-in state is the static LoggedInUser, which
 * only LoginAsync and LogOut set or clear and which other code reads through UserIsLoggedIn. The
 * static helpers find the container through Application.Current, so they work only once this App
 * is the running application.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.FirmwareUpdate;
using NeoNatalie.Live.Manikin;
using NeoNatalie.Live.Pages.ActionMenu.CustomScenarios;
using NeoNatalie.Live.Pages.ActionMenu.CustomScenarios.Edit;
using NeoNatalie.Live.Pages.ActionMenu.Learners;
using NeoNatalie.Live.Pages.ActionMenu.Learners.Edit;
using NeoNatalie.Live.Pages.ActionMenu.SessionQueue;
using NeoNatalie.Live.Pages.ActionMenu.Settings;
using NeoNatalie.Live.Pages.LandingPage;
using NeoNatalie.Live.Pages.Training.T1_SelectLearners;
using NeoNatalie.Live.Pages.Training.T2_Connection;
using NeoNatalie.Live.Pages.Training.T3_SelectPreBrief;
using NeoNatalie.Live.Pages.Training.T4_SelectPatientCase;
using NeoNatalie.Live.Pages.Training.T5_Scenario;
using NeoNatalie.Live.Pages.Training.T5_Skill;
using NeoNatalie.Live.Pages.Training.T6_Debrief;
using NeoNatalie.Live.Pages.Training.T6_Debrief.Graph;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Storage;
using NeoNatalie.Live.Storage.Local;
using NeoNatalie.Live.Storage.Remote;
using Prism;
using Prism.Ioc;
using Prism.Services;
using SignIn;
using Xamarin.Forms;
using Zalrevel.BLE;

namespace NeoNatalie.Live
{
    /// <summary>
    /// The start: registers the pages and services, prepares the guest's data on first start and
    /// opens the landing page. The platform hands in its own services through the initializer.
    /// </summary>
    public partial class App : PrismApplication
    {
        public App(IPlatformInitializer platformInitializer) : base(platformInitializer)
        {
        }

        /// <summary>
        /// These are read from Device.Info on every access, in the platform's scaled units, so they
        /// follow whichever DeviceInfo the platform has set.
        /// </summary>
        public static double ScreenWidth => Device.Info.ScaledScreenSize.Width;
        public static double ScreenHeight => Device.Info.ScaledScreenSize.Height;
        public static bool IsPhone => Device.Idiom == TargetIdiom.Phone;

        /// <summary>
        /// Null while nobody is signed in; the private setter keeps every change inside LoginAsync
        /// and LogOut.
        /// </summary>
        public static SignedInUser LoggedInUser { get; private set; }
        public static bool UserIsLoggedIn => LoggedInUser != null;

        /// <summary>
        /// The signed-in user takes over the guest's learners, scenarios and sessions.
        /// </summary>
        public static async Task LoginAsync()
        {
            // If sign-in throws, nothing after it runs and the app stays signed out; if
            // AssignOwner throws, OnSuccessfulLogin has already run but LoggedInUser stays null.
            var user = await SignInClient.SignInAsync();
            Resolve<AppSettings>().OnSuccessfulLogin(user.Id);
            await Resolve<LocalStorageService>().AssignOwner(user.Id);
            // Set last, so UserIsLoggedIn, which StorageSync checks before any upload, turns true
            // only after the stored data has been given the new owner.
            LoggedInUser = user;
        }

        public static async Task LogOut()
        {
            await SignInClient.SignOutAsync();
            LoggedInUser = null;
            var settings = Resolve<AppSettings>();
            // Points LastUserId back at the guest id made on first start, so the next
            // OnInitialized hands the guest id to the learner and scenario preparation.
            settings.LastUserId = settings.GuestUserId;
        }

        /// <summary>
        /// GetRequiredService throws when T was not registered, and the cast fails if
        /// Application.Current is not this App.
        /// </summary>
        private static T Resolve<T>() => ((App)Current).Container.GetRequiredService<T>();

        /// <summary>
        /// Prism's OnInitialized returns void, so this is async void: nothing awaits it, and an
        /// exception after the first await goes to the synchronization context instead of a caller.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            Log.Logger = Resolve<Logger>();

            var settings = Resolve<AppSettings>();
            if (settings.IsFirstAppStart)
            {
                // The guest id is made once; clearing the flag keeps the same id on every later
                // start.
                settings.GuestUserId = Guid.NewGuid();
                settings.IsFirstAppStart = false;
            }
            // Both calls finish before navigation, so the landing page opens on data already
            // prepared for LastUserId.
            await Resolve<LearnerService>().AddDefaultLearnerIfNeeded(settings.LastUserId);
            await Resolve<ScenarioDescriptionService>().AddScenarioIfNeeded(settings.LastUserId);

            // An absolute path replaces the main page with a NavigationPage holding LandingPage,
            // which must be registered for navigation below.
            await NavigationService.NavigateAsync("NavigationPage/LandingPage");
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Each of these resolves to one instance shared for the app's life, so every page and
            // service sees the same settings and repositories.
            containerRegistry.RegisterSingleton<Logger>();
            containerRegistry.RegisterSingleton<AppSettings>();
            containerRegistry.RegisterSingleton<MappingService>();
            containerRegistry.RegisterSingleton<LearnerRepository>();
            containerRegistry.RegisterSingleton<ScenarioDescriptionRepository>();
            containerRegistry.RegisterSingleton<SessionRepository>();
            containerRegistry.RegisterSingleton<LearnerService>();
            containerRegistry.RegisterSingleton<ScenarioDescriptionService>();
            containerRegistry.RegisterSingleton<SessionService>();
            containerRegistry.RegisterSingleton<LocalStorageService>();
            containerRegistry.RegisterSingleton<TrainingApiClient>();
            containerRegistry.RegisterSingleton<StorageSync>();
            containerRegistry.RegisterSingleton<TimeService>();
            containerRegistry.RegisterSingleton<TimeOutService>();
            containerRegistry.RegisterSingleton<SessionManager>();
            containerRegistry.RegisterSingleton<Discoverer>();
            containerRegistry.RegisterSingleton<FirmwareUpgrader>();
            containerRegistry.RegisterSingleton<PageDialogService>();
            containerRegistry.RegisterSingleton<ApiSelectorViewModel>();

            // Registers each page under its class name together with its view model; navigation
            // paths such as NavigationPage/LandingPage use these names.
            containerRegistry.RegisterForNavigation<LandingPage, LandingPageViewModel>();
            containerRegistry.RegisterForNavigation<LearnersListPage, LearnersListPageViewModel>();
            containerRegistry.RegisterForNavigation<EditLearnerPage, EditLearnerPageViewModel>();
            containerRegistry.RegisterForNavigation<ListScenariosPage, ListScenariosPageViewModel>();
            containerRegistry.RegisterForNavigation<EditScenarioPage, EditScenarioPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<DebugPage, DebugPageViewModel>();
            containerRegistry.RegisterForNavigation<SessionQueuePage, SessionQueuePageViewModel>();
            containerRegistry.RegisterForNavigation<SelectLearnersPage, SelectLearnersPageViewModel>();
            containerRegistry.RegisterForNavigation<ConnectionPage, ConnectionPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectPreBriefPage, SelectPreBriefPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectPatientCasePage, SelectPatientCasePageViewModel>();
            containerRegistry.RegisterForNavigation<SkillIntroPage, SkillIntroPageViewModel>();
            containerRegistry.RegisterForNavigation<SkillTrainingPage, SkillTrainingPageViewModel>();
            containerRegistry.RegisterForNavigation<ScenarioIntroPage, ScenarioIntroPageViewModel>();
            containerRegistry.RegisterForNavigation<ScenarioPage, ScenarioPageViewModel>();
            containerRegistry.RegisterForNavigation<DebriefPage, DebriefPageViewModel>();
            containerRegistry.RegisterForNavigation<DebriefGraphPage, DebriefGraphPageViewModel>();
            containerRegistry.RegisterForNavigation<FirmwareUpdatePage, FirmwareUpdatePageViewModel>();
        }
    }
}
