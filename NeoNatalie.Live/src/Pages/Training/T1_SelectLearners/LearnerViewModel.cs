/*
 * Wraps a Learner record as a selectable list row. Name and Id are copied once at construction.
 * The row's background and text colours follow Selected, switching to the given highlight colour
 * with white text when the row is selected.
 */
using System;
using JetBrains.Annotations;
using NeoNatalie.Live.Styles;
using NewbornTraining.Common.Models.Records;
using Prism.Mvvm;
using Xamarin.Forms;

namespace NeoNatalie.Live.Pages.Training.T1_SelectLearners {
    public class LearnerViewModel  : BindableBase {
        private readonly Color            _selectedColor;
        
        public    readonly Learner        Learner;

        private   bool _selected;

        public LearnerViewModel(Learner learner, Color selectedColor) {
            Learner   = learner;
            Name      = learner.Name;
            Id        = learner.LearnerId;
            _selectedColor = selectedColor;
        }

        public string Name { get; }
        public Guid   Id   { get; }

        [PublicAPI]
        public Color BackgroundColor => Selected ? _selectedColor : Color.White;
        
        [PublicAPI]
        public Color TextColor => Selected ? Color.White : NeoColors.DarkGrey;

        public bool Selected {
            get => _selected;
            // BackgroundColor and TextColor have no setters of their own, so their change is
            // announced here after every assignment, even when SetProperty found the value
            // unchanged.
            set {
                SetProperty(ref _selected, value);
                RaisePropertyChanged(nameof(BackgroundColor));
                RaisePropertyChanged(nameof(TextColor));
            }
        }
    }
}
