/*
 * Forwards each tapped list item, cast to a discovered-manikin view model, to the page's view
 * model and starts that asynchronous call without awaiting it.
 */
using AsyncAwaitBestPractices;
using NeoNatalie.Live.Manikin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.ActionMenu.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugPage : BaseContentPage
    {
        public DebugPage() => InitializeComponent();

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var vm = (DebugPageViewModel)BindingContext;

            // The event handler returns void, so the task is started fire-and-forget rather than
            // awaited.
            vm.ManikinTapped((DiscoveredManikinViewModel)e.Item).SafeFireAndForget();
        }
    }
}
