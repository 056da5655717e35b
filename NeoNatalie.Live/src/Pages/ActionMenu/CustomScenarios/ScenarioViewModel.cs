/*
 * Wraps a CustomScenarioDescription with editable Title and Text, and keeps the values from
 * construction so HasChanged can report whether either one now differs. Setting Title or Text does
 * not write back to ScenarioDescription.
 */
using NewbornTraining.Common.Models.Records;
using Prism.Mvvm;

namespace NeoNatalie.Live.Pages.ActionMenu.CustomScenarios
{
    public class ScenarioViewModel : BindableBase
    {
        private string _title;
        private readonly string _originalTitle;
        private string _text;
        private readonly string _originalText;

        public ScenarioViewModel(CustomScenarioDescription scenario)
        {
            ScenarioDescription = scenario;
            // Scenarios made by AddScenarioClicked set neither title nor text, so both stay null.
            _originalTitle = scenario.Title;
            Title = scenario.Title;

            _originalText = scenario.Text;
            Text = scenario.Text;
        }

        public CustomScenarioDescription ScenarioDescription { get; }

        /// <summary>
        /// Uses string value equality, so setting a value back to the original makes this false
        /// again, while null against an empty string counts as a change.
        /// </summary>
        public bool HasChanged => Title != _originalTitle || Text != _originalText;

        public string Title
        {
            get => _title;
            set
            {
                // There is no equality check, so assigning the same value still raises both
                // notifications.
                _title = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasChanged));
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(HasChanged));
            }
        }
    }
}
