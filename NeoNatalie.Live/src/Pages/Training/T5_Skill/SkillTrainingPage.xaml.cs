/*
 * Builds the skill-training page: it applies safe insets and training navigation styling, hides
 * the navigation bar, then loads its XAML layout.
 */
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T5_Skill
{
    public partial class SkillTrainingPage : BaseContentPage
    {
        /// <summary>
        /// Needs a non-null session manager, because its scenario flag is read immediately.
        /// </summary>
        public SkillTrainingPage(Session.SessionManager sessionManager)
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
