/*
 * Constructs a partial page that runs inset setup, then navigation-bar and background setup chosen
 * by whether the session is a scenario session, before loading its compiled XAML.
 */
using NeoNatalie.Live.Session;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T4_SelectPatientCase
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPatientCasePage
    {
        /// <summary>
        /// The session manager is read only for IsScenarioSession; a null argument throws at that
        /// read, so InitializeComponent never runs.
        /// </summary>
        public SelectPatientCasePage(SessionManager sessionManager)
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);

            InitializeComponent();
        }
    }
}
