/*
 * Sets up a training-mode debrief page. The constructor applies safe insets and a navigation bar
 * and background chosen by the session's scenario flag before loading the XAML. On appearing, the
 * page hands its Icons layout to the view model, and each orientation change asks the view model
 * to refresh.
 */
using NeoNatalie.Live.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief.Graph
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebriefGraphPage
    {
        public DebriefGraphPage(SessionManager sessionManager)
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);
            InitializeComponent();

            OnOrientationChanged += delegate
            {
                ScaleGraphsAndDrawIcons();
            };
        }

        /// <summary>
        /// BindingContext must be a DebriefGraphPageViewModel by this point, or the cast throws.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            ((DebriefGraphPageViewModel)BindingContext).PassIconsLayoutFromPage(Icons);
        }

        private void ScaleGraphsAndDrawIcons()
        {
            ((DebriefGraphPageViewModel)BindingContext).Refresh();
        }
    }
}
