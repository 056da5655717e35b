/*
 * Settings page whose constructor applies the base page's safe-inset and navigation-bar setup,
 * then builds its compiled XAML content.
 */
using NeoNatalie.Live.Pages;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.ActionMenu.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : BaseContentPage
    {
        public SettingsPage()
        {
            SetupSafeInsets();

            SetupNavigationBarAndBackground(PageType.Other, false);

            // Runs after both base-page setup calls.
            InitializeComponent();
        }
    }
}
