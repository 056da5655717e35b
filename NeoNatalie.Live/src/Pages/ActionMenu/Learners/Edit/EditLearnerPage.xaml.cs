/*
 * Page code-behind that applies safe-area insets and a non-scenario navigation bar and background,
 * then loads its compiled XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.ActionMenu.Learners.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditLearnerPage : BaseContentPage
    {
        public EditLearnerPage() : base()
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Other, isScenario: false);

            InitializeComponent();
        }
    }
}
