/*
 * Wraps one custom scenario description as a selectable list item that exposes its id, title and
 * text. When Selected changes, it raises change notifications for the two colors derived from the
 * selection flag.
 */
using System;
using NewbornTraining.Common.Models.Records;
using NeoNatalie.Live.Styles;
using Prism.Mvvm;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T3_SelectPreBrief
{
    public class PreBriefViewModel : BindableBase
    {
        private readonly Color _selectedColor;
        private bool _selected;

        public PreBriefViewModel(CustomScenarioDescription description, Color selectedColor)
        {
            Value = description;
            _selectedColor = selectedColor;
        }

        public CustomScenarioDescription Value { get; }

        public Guid Id => Value.UserScenarioId;
        public string Title => Value.Title;
        public string Description => Value.Text;

        public bool Selected
        {
            get => _selected;
            set
            {
                SetProperty(ref _selected, value);
                // The color properties are computed from _selected, so they need their own
                // notifications, and these are raised even when SetProperty found no change.
                RaisePropertyChanged(nameof(BackgroundColor));
                RaisePropertyChanged(nameof(TextColor));
            }
        }

        public Color BackgroundColor => _selected ? _selectedColor : Color.White;

        public Color TextColor => _selected ? Color.White : NeoColors.DarkGrey;
    }
}
