/*
 * Presents one patient case as a selectable list item. The constructor builds the display texts
 * from the case once through TextResolver. The Selected flag drives three colors that are
 * recomputed each time they are read. The colors follow the session kind: orange for scenario
 * sessions and blue otherwise, with foreground and background swapped while the item is selected.
 */
using NeoNatalie.Live.FeedBack;
using NeoNatalie.Live.Styles;
using NewbornTraining.Common.Models.Enums;
using Prism.Mvvm;
using Xamarin.Forms;

namespace NeoNatalie.Live.Controls
{
    public class PatientCaseControlViewModel : BindableBase
    {
        readonly bool _isScenarioSession;

        bool _selected;

        public PatientCaseControlViewModel(
            bool isScenarioSession,
            PatientCase patientCase)
        {
            _isScenarioSession = isScenarioSession;

            PatientCase = patientCase;

            // Title is the only text that can change later, through OverrideTitle; the other three
            // stay as built here.
            Title = TextResolver.GetPatientCaseTitle(PatientCase);
            Description = TextResolver.GetPatientResponseDescription(PatientCase);
            HeartRateModelText = TextResolver.GetHeartRateDescription(PatientCase);
            LungModeText = TextResolver.GetLungComplianceQualifier(PatientCase);
        }

        public PatientCase PatientCase { get; }

        public string Title { get; private set; }


        public string Description { get; }

        public string HeartRateModelText { get; }

        public string LungModeText { get; }

        public bool Selected {
            get => _selected;
            // The three colors read _selected, so their change notices are raised here to make
            // bound views repaint.
            set {
                _selected = value;
                RaisePropertyChanged(nameof(TextColor));
                RaisePropertyChanged(nameof(IconColor));
                RaisePropertyChanged(nameof(BackgroundColor));
            }
        }

        public Color ContextColor => _isScenarioSession ? NeoColors.Orange : NeoColors.Blue;

        public Color TextColor => _selected ? Color.White : NeoColors.DarkGrey;

        public Color IconColor => _selected ? Color.White : ContextColor;

        /// <summary>
        /// Selected gives a context-colored fill with white text and icon; unselected gives a white
        /// fill, dark grey text and a context-colored icon.
        /// </summary>
        public Color BackgroundColor => _selected ? ContextColor : Color.White;

        /// <summary>
        /// Replaces the resolver-built title and notifies bindings itself, because Title's private
        /// setter raises no notice.
        /// </summary>
        public void OverrideTitle(string customTitle)
        {
            Title = customTitle;

            RaisePropertyChanged(nameof(Title));
        }
    }

}
