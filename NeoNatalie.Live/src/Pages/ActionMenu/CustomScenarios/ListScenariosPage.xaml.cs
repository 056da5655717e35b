/*
 * Scenario list page that sets up its chrome, then hands each tapped item to the bound view model
 * to open an edit page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.ActionMenu.CustomScenarios
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListScenariosPage : BaseContentPage
    {
        public ListScenariosPage()
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Other, false);
            InitializeComponent();
        }

        private void ScenarioTapped(object sender, ItemTappedEventArgs e)
        {
            // Items that are not ScenarioViewModel are passed on as null, and no call happens
            // unless the binding context is a ListScenariosPageViewModel.
            var scenario = e.Item as ScenarioViewModel;
            (BindingContext as ListScenariosPageViewModel)?.OpenEditPage(scenario);
        }
    }
}
