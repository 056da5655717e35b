global using NastyPrismBugFixes;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Forms;
using Zalrevel.BLE;

namespace NastyPrismBugFixes
{
    /// <summary>
    /// Prism reports a failed navigation in its result instead of throwing, so a caller that only
    /// awaits it loses the failure; these log it.
    /// </summary>
    public static class NavigationServiceExtensions
    {
        public static async Task TryNavigateAsync(this INavigationService navigationService, string name, INavigationParameters parameters = null)
            => LogFailure(name, await navigationService.NavigateAsync(name, parameters));

        public static async Task TryNavigateBackAsync(this INavigationService navigationService, INavigationParameters parameters = null)
            => LogFailure("back", await navigationService.GoBackAsync(parameters));

        /// <summary>
        /// Pages above the named page are dropped from the stack, then one back navigation lands
        /// on it; without such a page it goes back to the root.
        /// </summary>
        public static async Task GoBackToPageOrRoot(this INavigationService navigationService, string name)
        {
            var navigation = Application.Current.MainPage.Navigation;
            var stack = navigation.NavigationStack.ToList();
            var target = stack.FindLastIndex(page => page.GetType().Name == name);
            if (target == stack.Count - 1)
            {
                return;
            }
            if (target < 0)
            {
                LogFailure(name, await navigationService.GoBackToRootAsync());
                return;
            }
            foreach (var page in stack.Skip(target + 1).Take(stack.Count - target - 2))
            {
                navigation.RemovePage(page);
            }
            LogFailure(name, await navigationService.GoBackAsync());
        }

        private static void LogFailure(string target, INavigationResult result)
        {
            if (!result.Success)
            {
                Log.Error($"Navigation to {target} failed", result.Exception, "NAV01");
            }
        }
    }
}
