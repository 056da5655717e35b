/*
 * A reusable Xamarin.Forms view whose layout is defined in XAML that is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebriefButtonFooter : ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-defined children; without this call the view stays
        /// empty.
        /// </summary>
        public DebriefButtonFooter() => InitializeComponent();
    }
}
