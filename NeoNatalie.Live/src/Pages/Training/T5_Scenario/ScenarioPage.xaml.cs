/*
 * Builds the scenario training screen. The constructor sizes two groups of action buttons from the
 * screen dimensions and picks one label font size small enough for the longest action description.
 * It then adds each button to its layout and wires it so a registered action goes to the session
 * manager. Three tap handlers give feedback by fading a matching overlay frame in and out.
 */
using System;
using System.Linq;
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Session;
using NeoNatalie.Live.Styles;
using NeoNatalie.Live.Pages.Training.T5_Scenario.Components;
using NewbornTraining.Common.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T5_Scenario
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScenarioPage : BaseContentPage
    {
        public ScenarioPage(
            SessionManager sessionManager,
            ITextSizeCalculator textSizeCalculator)
        {
            SetupSafeInsets();

            SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);
            NavigationPage.SetHasNavigationBar(this, false);
            
            // The XAML-named layouts used below exist only after this call, so the buttons must be
            // added afterwards.
            InitializeComponent();

            var topActionsList = new[]
            {
                ActionType.CheckAirway,
                ActionType.CheckBreathing,
                ActionType.Suction,
                ActionType.DryStimulate,
                ActionType.CallForHelp,
                ActionType.ClampCord,
                ActionType.CheckHeartRate
            };
            var bottomActionsList = new[] {
                ActionType.IncreasePressure,
                ActionType.ImproveVentilation,
                ActionType.AlternativeAirway,
                ActionType.OpenTheMouth,
                ActionType.Breathing,
                ActionType.RepositionHead
            };
            
            // Example: a screen 700 units high with seven top actions gives 700 / 28 = 25.
            var btnHeight = App.ScreenHeight / (4.0 * topActionsList.Length);
            // With a width of 400 and a height of 25, the limit is 200 - 62.5 = 137.5.
            var maxAllowedButtonWidth = App.ScreenWidth / 2.0 - btnHeight * 2.5;
            
            if (!App.IsPhone)
            {
                // On non-phones the same example becomes 137.5 - (40 + 50) = 47.5.
                maxAllowedButtonWidth -= 40 + (btnHeight * 2);
            }
            
            // Only the longest description is measured, because a font size that fits it also fits
            // every shorter label.
            var longestActionLabel = bottomActionsList.Union(topActionsList)
                .Select(TextResolver.GetActionDescription)
                .OrderByDescending(s => s.Length)
                .First();

            var maxLabelFontSize = (float) btnHeight;
            // Starting one above the limit makes the loop run at least once, so the first size
            // measured is one below the button height.
            var measureWidth = maxAllowedButtonWidth + 1;
            
            while (measureWidth > maxAllowedButtonWidth)
            {
                maxLabelFontSize -= 1F;
                measureWidth = textSizeCalculator.CalculateWidth(longestActionLabel, maxLabelFontSize);
            }
            
            foreach (var actionType in topActionsList)
            {
                var scenarioActionButton = new ScenarioActionButton(actionType, btnHeight, maxLabelFontSize);
                scenarioActionButton.NewScenarioActionRegistered += (sender, actionType) =>
                {
                    sessionManager.AddScenarioAction(actionType);
                };
                
                ScenarioActionLayout.Children.Add(scenarioActionButton);
            }   
            
            foreach (var actionType in bottomActionsList)
            {
                var scenarioActionButton = new ScenarioActionButton(actionType, btnHeight, maxLabelFontSize);
                scenarioActionButton.NewScenarioActionRegistered += (sender, actionType) =>
                {
                    sessionManager.AddScenarioAction(actionType);
                };
                
                SkillLayout.Children.Add(scenarioActionButton);
            }   
        }

        private void OpenLungsTapped(object sender, EventArgs e)
        {
            AnimateFrameClicked(OpenLungsEffectFrame);
        }

        private void CloseLungsTapped(object sender, EventArgs e)
        {
            AnimateFrameClicked(CloseLungsEffectFrame);
        }

        private void BabyBornTapped(object sender, EventArgs e)
        {
            AnimateFrameClicked(BabyBornEffectFrame);
        }

        private void AnimateFrameClicked(Frame frame)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Opacity is set to zero before the frame is shown, so it never appears at full
                // strength.
                frame.Opacity = 0;
                frame.IsVisible = true;
                // A quick 50 ms fade up to 0.8 is followed by a slower 350 ms fade out, and the
                // frame is hidden only after both finish.
                await frame.FadeTo(0.8, 50u);
                await frame.FadeTo(0, 350u);
                frame.IsVisible = false;
            });
        }
    }
}
