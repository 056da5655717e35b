/*
 * Code-behind of the firmware update screen: the base page's safe-area and navigation-bar setup
 * runs before its XAML loads.
 */
using NeoNatalie.Live.Pages;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.FirmwareUpdate
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirmwareUpdatePage : BaseContentPage
    {
        public FirmwareUpdatePage()
        {
            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Other);
            InitializeComponent();
        }
    }
}
