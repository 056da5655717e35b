
/*
 * Hides the navigation bar for this page and, on iOS only, widens the spacing of the menu label
 * and the two training frames by the device's safe-area insets. The adjustment happens the first
 * time the page appears and never again, so the insets are counted only once.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace NeoNatalie.Live.Pages.LandingPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : BaseContentPage
    {
        /// <summary>
        /// OnAppearing runs every time the page comes back into view, so without this flag the
        /// insets would be added again on each return and the spacing would keep growing.
        /// </summary>
        private bool _hasAddedExtraPadding;

        public LandingPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_hasAddedExtraPadding || Device.RuntimePlatform != Device.iOS)
                return;

            // The flag is set before the insets are applied, so this block runs at most once per
            // page instance.
            _hasAddedExtraPadding = true;

            var safeArea = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
            // The top inset adds to the existing top margin, so a 10-unit margin with a 44-unit
            // inset becomes 54; left, right and bottom stay as they were.
            MenuLabel.Margin = new Thickness(MenuLabel.Margin.Left, MenuLabel.Margin.Top + safeArea.Top, MenuLabel.Margin.Right, MenuLabel.Margin.Bottom);

            SkillTrainingFrame.Padding = new Thickness(SkillTrainingFrame.Padding.Left, SkillTrainingFrame.Padding.Top + safeArea.Top, SkillTrainingFrame.Padding.Right, SkillTrainingFrame.Padding.Bottom);
            // Only the scenario frame's bottom padding gets the bottom inset, while the skill
            // frame above got only the top inset.
            ScenarioTrainingFrame.Padding = new Thickness(ScenarioTrainingFrame.Padding.Left, ScenarioTrainingFrame.Padding.Top, ScenarioTrainingFrame.Padding.Right, ScenarioTrainingFrame.Padding.Bottom + safeArea.Bottom);
        }
    }
}
