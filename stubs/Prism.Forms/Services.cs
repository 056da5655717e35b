// Stand-in for Prism.Forms (not served by any registry here): alerts and action sheets shown by the
// page on top of the app's navigation stack.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Services
{
    public class PageDialogService
    {
        private static Page CurrentPage
            => Application.Current.MainPage is NavigationPage navigationPage ? navigationPage.CurrentPage : Application.Current.MainPage;

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => CurrentPage.DisplayAlert(title, message, cancelButton);

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
            => CurrentPage.DisplayAlert(title, message, acceptButton, cancelButton);

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
            => CurrentPage.DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
    }
}
