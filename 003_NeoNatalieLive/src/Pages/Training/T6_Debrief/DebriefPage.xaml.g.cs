using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief
{
    public partial class DebriefPage
    {
        private void InitializeComponent()
        {
            SetBinding(TitleProperty, nameof(DebriefPageViewModel.Title));
            SetBinding(BackgroundColorProperty, nameof(DebriefPageViewModel.BackgroundColor));

            var stopCryingLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
            stopCryingLabel.SetBinding(Label.TextColorProperty, nameof(DebriefPageViewModel.BackgroundColor));
            stopCryingLabel.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.StopCryingText));

            var stopCryingTap = new TapGestureRecognizer();
            stopCryingTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(DebriefPageViewModel.StopCrying));

            StopSoundEffectFrame = new Frame
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                Content = stopCryingLabel
            };
            StopSoundEffectFrame.GestureRecognizers.Add(stopCryingTap);
            StopSoundEffectFrame.SetBinding(IsVisibleProperty, nameof(DebriefPageViewModel.ShowStopCryButton));

            var learnerHeaderLabel = new Label { FontAttributes = FontAttributes.Bold };
            learnerHeaderLabel.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.SelectedLearnerHeader));

            var preBriefLabel = new Label();
            preBriefLabel.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.PreBrief), BindingMode.TwoWay);
            preBriefLabel.SetBinding(IsVisibleProperty, nameof(DebriefPageViewModel.ShowPrebriefTitle), BindingMode.TwoWay);

            var patientCaseView = new ContentView();
            patientCaseView.SetBinding(BindingContextProperty, nameof(DebriefPageViewModel.UsedPatientCase), BindingMode.TwoWay);

            var scenarioDivider = new BoxView { HeightRequest = 1 };
            scenarioDivider.SetBinding(BoxView.ColorProperty, nameof(DebriefPageViewModel.BackgroundColor));

            var discuss1Label = new Label();
            discuss1Label.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.Discuss1));

            var discuss2Label = new Label();
            discuss2Label.SetBinding(Label.TextColorProperty, nameof(DebriefPageViewModel.BackgroundColor));
            discuss2Label.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.Discuss2));

            var discuss3Label = new Label();
            discuss3Label.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.Discuss3));

            var discuss4Label = new Label();
            discuss4Label.SetBinding(Label.TextProperty, nameof(DebriefPageViewModel.Discuss4));

            var scenarioSection = new StackLayout
            {
                Children = { scenarioDivider, discuss1Label, discuss2Label, discuss3Label, discuss4Label }
            };
            scenarioSection.SetBinding(IsVisibleProperty, nameof(DebriefPageViewModel.IsScenarioSession));

            var skillDivider = new BoxView { HeightRequest = 1 };
            skillDivider.SetBinding(BoxView.ColorProperty, nameof(DebriefPageViewModel.BackgroundColor));

            var improvementEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            improvementEditor.SetBinding(BackgroundColorProperty, nameof(DebriefPageViewModel.BackgroundColor));
            improvementEditor.SetBinding(Editor.TextProperty, nameof(DebriefPageViewModel.ImprovementText), BindingMode.TwoWay);
            improvementEditor.SetBinding(IsEnabledProperty, nameof(DebriefPageViewModel.IsNewDebrief));

            var skillSection = new StackLayout
            {
                Children = { skillDivider, improvementEditor }
            };
            skillSection.SetBinding(IsVisibleProperty, nameof(DebriefPageViewModel.IsSkillSession));

            var feedbackEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            feedbackEditor.SetBinding(IsEnabledProperty, nameof(DebriefPageViewModel.IsNewDebrief));
            feedbackEditor.SetBinding(Editor.TextProperty, nameof(DebriefPageViewModel.FeedbackText), BindingMode.TwoWay);

            var showResultsButton = new Button();
            showResultsButton.SetBinding(IsVisibleProperty, nameof(DebriefPageViewModel.ManikinIsRelevant));
            showResultsButton.SetBinding(Button.CommandProperty, nameof(DebriefPageViewModel.ShowResults));
            showResultsButton.SetBinding(Button.TextColorProperty, nameof(DebriefPageViewModel.BackgroundColor));
            showResultsButton.SetBinding(Button.TextProperty, nameof(DebriefPageViewModel.ShowResultsLabel));

            var saveHintDivider = new BoxView { HeightRequest = 1 };
            saveHintDivider.SetBinding(BoxView.ColorProperty, nameof(DebriefPageViewModel.BackgroundColor));
            saveHintDivider.SetBinding(IsVisibleProperty, nameof(DebriefPageViewModel.IsNewDebrief));

            var content = new StackLayout
            {
                Padding = 20,
                Spacing = 10,
                Children =
                {
                    learnerHeaderLabel,
                    preBriefLabel,
                    patientCaseView,
                    scenarioSection,
                    skillSection,
                    feedbackEditor,
                    showResultsButton,
                    saveHintDivider
                }
            };

            MainGrid = new Grid();
            MainGrid.Children.Add(new ScrollView { Content = content });
            MainGrid.Children.Add(StopSoundEffectFrame);

            Content = MainGrid;
        }
    }
}
