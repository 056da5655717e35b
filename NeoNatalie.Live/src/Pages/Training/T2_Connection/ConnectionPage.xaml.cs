/*
 * Builds the training connection page by setting safe insets and the training navigation bar and
 * background, then loading its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NeoNatalie.Live.Session;

using Microsoft.AppCenter.Analytics;

namespace NeoNatalie.Live.Pages.Training.T2_Connection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionPage : BaseContentPage
    {
        public ConnectionPage (SessionManager sessionManager)
        {
            SetupSafeInsets();
            // The session manager's scenario flag is passed so the bar and background can differ
            // during scenario sessions.
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);
            InitializeComponent();
        }
    }
}
