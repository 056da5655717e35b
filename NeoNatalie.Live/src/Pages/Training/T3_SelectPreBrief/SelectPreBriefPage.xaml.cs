/*
 * Code-behind for a training page that sets up insets and the navigation bar before loading its
 * XAML, and passes tapped pre-brief items to the bound view model's selection toggle.
 */
using NeoNatalie.Live.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NeoNatalie.Live.Pages.Training.T3_SelectPreBrief
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectPreBriefPage
	{
		public SelectPreBriefPage(SessionManager sessionManager)
		{
			SetupSafeInsets();
			SetupNavigationBarAndBackground(PageType.Training, sessionManager.IsScenarioSession);
			InitializeComponent();
		}

		private void ListView_OnPrebriefTapped(object sender, ItemTappedEventArgs itemTappedEventArgs)
		{
			if (BindingContext is SelectPreBriefPageViewModel viewModel)
			{
				// If the tapped item is not a PreBriefViewModel, null is passed on to the toggle.
				var selectedPreBrief = itemTappedEventArgs.Item as PreBriefViewModel;
				viewModel.ToggleScenarioSelection(selectedPreBrief);
			}
		}
	}
}
