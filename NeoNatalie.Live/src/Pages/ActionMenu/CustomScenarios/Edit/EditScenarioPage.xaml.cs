/*
 * Builds the scenario-editing page, running the base-class inset and navigation-bar setup before
 * loading its layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NeoNatalie.Live.Localization;

namespace NeoNatalie.Live.Pages.ActionMenu.CustomScenarios.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditScenarioPage : BaseContentPage
    {
        public EditScenarioPage()
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Other, isScenario: false);

            // Loads the layout compiled at build time, as the XamlCompilation attribute requests.
            InitializeComponent();
        }
    }
}
