/*
 * A read-only row model for one stored session in the queue list, built once from a SessionDbo and
 * its Instance summary. The time, learner names, patient case, icons and accent colour are
 * computed in the constructor. The scenario title is looked up in the background and reported
 * through a property-change event when it arrives.
 */
using System;
using AsyncAwaitBestPractices;
using NeoNatalie.Live.Controls;
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Images.Icons;
using NeoNatalie.Live.Services;
using NeoNatalie.Live.Storage.Local;
using Prism.Mvvm;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.ActionMenu.SessionQueue
{
    public class SessionQueueItemViewModel : BindableBase
    {
        public SessionQueueItemViewModel(
            SessionDbo dbo,
            ScenarioDescriptionService scenarioDescriptionService)
        {
            var summary = dbo.Instance;

            // The constructor does not wait for the title lookup. ScenarioTitle stays null until
            // it completes, so the change is raised by hand for bindings to pick it up.
            System.Threading.Tasks.Task.Run(async () =>
            {
                ScenarioTitle = await scenarioDescriptionService.GetScenarioTitleById(summary.UserScenarioId);
                RaisePropertyChanged(nameof(ScenarioTitle));
            }).SafeFireAndForget();
            SessionId = summary.SessionId;
            At = TimeService.ToLocalDateTimeString(summary.SessionStart);
            Learners = LearnerService.GetNames(summary.Learners);
            // Without a Challenge, PatientCase is left null and no title is resolved.
            if(summary.Challenge != null)
            {
                PatientCase = TextResolver.GetPatientCaseTitle(summary.Challenge.SelectedPatientCase);
            }
                
            TrainingTypeIcon = IconImages.GetIconImageSource(summary.IsScenarioSession);
            CloudStatusIcon = IconImages.GetCloudStatusIconImageSource(dbo.CloudStatus);
            // Scenario sessions get orange and other sessions get blue, matching the training-type
            // icon chosen from the same flag.
            AccentColor = summary.IsScenarioSession ? BaseContentPage.Orange : BaseContentPage.Blue;
        }

        public Guid SessionId { get; }
        public string At { get; }
        public string PatientCase { get; }
        public string ScenarioTitle { get; set; }
        public string Learners { get; }
        public ImageSource CloudStatusIcon { get; }
        public ImageSource TrainingTypeIcon { get; }
        public Color AccentColor { get; }
    }
}
