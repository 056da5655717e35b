/*
 * Page code-behind that sets up insets and the navigation bar, and passes a tapped session to the
 * bound view model to open.
 */
using AsyncAwaitBestPractices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.ActionMenu.SessionQueue
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SessionQueuePage
	{
		public SessionQueuePage()
		{
			SetupSafeInsets();

			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			SetupNavigationBarAndBackground(PageType.Other, false);
			
			base.OnAppearing();
		}

		private void SessionTapped(object sender, ItemTappedEventArgs e)
		{
			var item = e.Item as SessionQueueItemViewModel;

			(BindingContext as SessionQueuePageViewModel)?.OpenSession(item).SafeFireAndForget();
		}
	}
}
