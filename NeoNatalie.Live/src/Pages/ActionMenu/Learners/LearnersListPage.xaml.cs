/*
 * Shows a list of learners and hands each tapped item to the page's view model for editing, after
 * setting up insets and the navigation bar before the XAML layout loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.ActionMenu.Learners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearnersListPage : BaseContentPage
    {
        public LearnersListPage()
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Other);
            InitializeComponent();
        }

        private void LearnerTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not a LearnerViewModel becomes null here, and the call below
            // is skipped when the binding context is not a LearnersListPageViewModel.
            var learnerViewModel = e.Item as LearnerViewModel;
            (BindingContext as LearnersListPageViewModel)?.EditLearnerClicked(learnerViewModel);
        }
    }
}
