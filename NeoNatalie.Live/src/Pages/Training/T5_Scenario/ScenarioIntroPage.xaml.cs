/*
 * Intro page for a training scenario whose baby-born button fades out when tapped.
 */
using System;
using Xamarin.Forms.Xaml;
using NeoNatalie.Live.Session;
using Xamarin.Forms;
using NeoNatalie.Live.Localization;

namespace NeoNatalie.Live.Pages.Training.T5_Scenario
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ScenarioIntroPage : BaseContentPage
	{
		public ScenarioIntroPage(SessionManager sessionManager) 
		{
			SetupSafeInsets();
            // The navigation bar and background depend on the training page type and on whether
            // the session is a scenario session.
            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);

			InitializeComponent();
		}

        private void BabyBornTapped(object sender, EventArgs e)
        {
            // Fades opacity to zero over 500 ms without awaiting the animation; only opacity
            // changes, so the button is not hidden or removed.
            this.BabyBornButton.FadeTo(0, 500, null);
        }
    }
}
