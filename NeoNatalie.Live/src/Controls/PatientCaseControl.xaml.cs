/*
 * Defines a Grid-based control whose layout comes from its paired XAML, compiled at build time.
 */
using System.Runtime.CompilerServices;
using NeoNatalie.Live.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatientCaseControl : Grid
    {
        public PatientCaseControl()
        {
            // Builds the XAML children; named elements are unset until this call runs.
            InitializeComponent();
        }
    }
}
