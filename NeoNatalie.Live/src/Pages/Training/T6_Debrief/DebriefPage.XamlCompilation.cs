using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NeoNatalie.Live.Controls;

namespace NeoNatalie.Live.Pages.Training.T6_Debrief
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebriefPage : BaseContentPage
    {
    }
}
