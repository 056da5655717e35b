/*
 * Sets up a training page whose navigation bar and background depend on whether the session is a
 * scenario session.
 */
using NeoNatalie.Live.Session;

namespace NeoNatalie.Live.Pages.Training.T5_Skill
{
    public partial class SkillIntroPage : BaseContentPage
    {
        public SkillIntroPage(SessionManager sessionManager)
        {
            SetupSafeInsets();
            // The scenario flag is passed as a value, so it is read only once, when the page is
            // built.
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);
            InitializeComponent();
        }
    }
}
