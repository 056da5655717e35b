/*
 * Shows the debrief page. It hides the navigation bar for a new debrief, sets safe insets and the
 * training navigation bar and background before loading the XAML, and fades out the
 * stop-sound-effect frame when tapped.
 */
using System;
using NeoNatalie.Live.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief
{
    public partial class DebriefPage
    {
        public DebriefPage(SessionManager sessionManager)
        {
            if (sessionManager.IsNewDebrief)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }

            SetupSafeInsets();
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);

            InitializeComponent();
        }

        async void StopSoundEffectFrameTapped(object sender, EventArgs e)
        {
            // Waits for the 350 ms fade to finish before the next step runs.
            await StopSoundEffectFrame.FadeTo(0d, 350);
            StopSoundEffectFrame.Opacity = 50f;
        }
    }
}
