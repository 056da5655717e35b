/*
 * Provides a content page base that sets the back button title, lets subclasses opt into iOS
 * safe-area insets, and colors the navigation bar by page type and session kind. It also raises
 * OnOrientationChanged when the allocated width changes after the first recorded size.
 * SetupNavigationBarAndBackground stores the page's current size in the same fields that
 * OnSizeAllocated compares against.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using NeoNatalie.Live.Localization;
using NeoNatalie.Live.Styles;
using Application = Xamarin.Forms.Application;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace NeoNatalie.Live.Pages
{
    public class BaseContentPage : ContentPage
    {
        public static readonly Color Blue = NeoColors.Blue;
        public static readonly Color Orange = NeoColors.Orange;
        public static readonly Color InActiveColor = NeoColors.DarkGrey;
        /// <summary>
        /// A value of -1 means no size has been recorded yet, and OnSizeAllocated skips raising the
        /// event in that case.
        /// </summary>
        private double _width = -1;
        private double _height = -1;
                
        public event System.EventHandler OnOrientationChanged = (e, a) => { };

        public BaseContentPage()
        {
            NavigationPage.SetBackButtonTitle(this, AppResources.Back);
        }

        protected void SetupSafeInsets()
        {
            On<iOS>().SetUseSafeArea(true);
        }

        protected void SetupNavigationBarAndBackground(PageType pageType, bool isScenario = false)
        { // Sets up the navigation bar.
            _width = Width;
            _height = Height;

            // The cast throws InvalidCastException if the application's main page is not a
            // NavigationPage.
            var navbar = (NavigationPage)Application.Current.MainPage;
            navbar.BarTextColor = GetTextColor(pageType, isScenario);
            navbar.BarBackgroundColor = Color.White;
            BackgroundColor = Color.White;
        }

        private Color GetTextColor(PageType pageType, bool isScenario)
        {
            // Training pages are orange in scenarios and blue otherwise, and every other page type
            // gets dark grey.
            if (pageType == PageType.Training)
            {
                return isScenario ? Orange : Blue;
            }
            else
            {
                return NeoColors.DarkGrey;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // This is captured before the fields are updated, so the checks below compare against
            // the previous width.
            var lastWidth = _width;
            base.OnSizeAllocated(width, height);

            if (Equals(_width, width) && Equals(_height, height))
            {
                return;
            }

            _width = width;
            _height = height;

            if (Equals(lastWidth, -1d)) // first time we get the value
            {
                return;
            }

            // Only a width change counts. For example, 375x667 to 667x375 raises the event, while
            // 375x667 to 375x600 only updates the stored size.
            if (!Equals(width, lastWidth))
            {
                OnOrientationChanged(this, null);
            }
        }
    }
}
