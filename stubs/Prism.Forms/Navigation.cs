// Stand-in for Prism.Forms (not served by any registry here): page navigation by registered name on
// the app's NavigationPage, with the navigation-aware callbacks Prism makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using Xamarin.Forms;

namespace Prism.Navigation
{
    /// <summary>
    /// Only Back and New exist here; Prism's enum also has Forward and Refresh.
    /// </summary>
    public enum NavigationMode { Back, New }

    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
        internal const string ModeKey = "__NavigationMode";

        public NavigationParameters() { }
        internal NavigationParameters(INavigationParameters other, NavigationMode mode)
        {
            foreach (var (key, value) in other ?? new NavigationParameters()) this[key] = value;
            this[ModeKey] = mode;
        }

        public T GetValue<T>(string key) => TryGetValue(key, out var value) && value is T typed ? typed : default;
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters)
            => parameters.GetValue<NavigationMode>(NavigationParameters.ModeKey);

        public static bool IsBackwardsNavigation(this INavigationParameters parameters)
            => parameters.GetNavigationMode() == NavigationMode.Back;
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);
        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware { }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success => Exception == null;
        public Exception Exception { get; set; }
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null);
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null);
        Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null);
    }

    /// <summary>
    /// One per page (and one for the application): "NavigationPage/X" makes a new root, any other
    /// name is pushed. Pops by any means (also the platform's back) reach the view models through
    /// the NavigationPage's Popped events.
    /// </summary>
    internal class PageNavigationService : INavigationService
    {
        private static INavigationParameters _backParameters;
        private readonly IServiceProvider _container;
        private readonly IReadOnlyDictionary<string, (Type View, Type ViewModel)> _pages;

        public PageNavigationService(IServiceProvider container, IReadOnlyDictionary<string, (Type, Type)> pages)
            => (_container, _pages) = (container, pages);

        private static NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null)
            => Run(async () =>
            {
                var segments = name.Split('/');
                // Only the two-segment "NavigationPage/X" form is split here. Prism parses deep
                // links with several segments and query strings. Here, any other name with a slash
                // is looked up whole and so fails with KeyNotFoundException, which ends up in the
                // returned result.
                if (segments.Length == 2 && segments[0] == nameof(NavigationPage))
                {
                    var root = CreatePage(segments[1]);
                    var navigationPage = new NavigationPage(root);
                    navigationPage.Popped += (s, e) => OnPopped(new[] { e.Page });
                    navigationPage.PoppedToRoot += (s, e) => OnPopped(((PoppedToRootEventArgs)e).PoppedPages.Reverse());
                    Application.Current.MainPage = navigationPage;
                    Notify(root, false, parameters, NavigationMode.New);
                    return;
                }
                var page = CreatePage(name);
                var from = Navigation.CurrentPage;
                Notify(from, true, parameters, NavigationMode.New);
                await Navigation.PushAsync(page);
                Notify(page, false, parameters, NavigationMode.New);
            });

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null)
            => Run(() => { _backParameters = parameters; return Navigation.PopAsync(); });

        public Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
            => Run(() => { _backParameters = parameters; return Navigation.PopToRootAsync(); });

        private static void OnPopped(IEnumerable<Page> popped)
        {
            var parameters = _backParameters;
            _backParameters = null;
            foreach (var page in popped) Notify(page, true, parameters, NavigationMode.Back);
            Notify(Navigation.CurrentPage, false, parameters, NavigationMode.Back);
        }

        private static void Notify(Page page, bool from, INavigationParameters parameters, NavigationMode mode)
        {
            // Only the page's binding context is notified. Prism also calls these methods on the
            // page itself when the page implements the interface.
            if (page?.BindingContext is not INavigatedAware aware) return;
            var withMode = new NavigationParameters(parameters, mode);
            if (from) aware.OnNavigatedFrom(withMode); else aware.OnNavigatedTo(withMode);
        }

        private Page CreatePage(string name)
        {
            if (!_pages.TryGetValue(name, out var registration))
                throw new KeyNotFoundException($"No page registered for navigation as '{name}'");
            var page = (Page)ActivatorUtilities.CreateInstance(_container, registration.View);
            var navigationService = new PageNavigationService(_container, _pages);
            page.BindingContext = ActivatorUtilities.CreateInstance(_container, registration.ViewModel, navigationService);
            return page;
        }

        private static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult();
            }
            catch (Exception exception)
            {
                return new NavigationResult { Exception = exception };
            }
        }
    }
}
