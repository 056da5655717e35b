/*
 * Sets up the learner-selection page for training, with navigation styling that depends on the
 * session, and passes each tapped list item to the bound view model to toggle its selection.
 */
using NeoNatalie.Live.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T1_SelectLearners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectLearnersPage : BaseContentPage
    {
        public SelectLearnersPage(SessionManager sessionManager)
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);
            InitializeComponent();
        }

        void LearnerTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps do nothing until the binding context is a SelectLearnersPageViewModel.
            if (BindingContext is SelectLearnersPageViewModel vm)
            {
                // The cast yields null for items that are not LearnerViewModel, and that null is
                // still passed to ToggleSelectedLearner.
                var selectedLearner = e.Item as LearnerViewModel;
                vm.ToggleSelectedLearner(selectedLearner);
            }
        }
    }
}
